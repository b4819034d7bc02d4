/*
 * Holds the rows of a six-column CSV table in memory and answers lookups on them. Load parses the
 * text with CsvParser, skips the first row as a header and turns each later row into a Row.
 * IsLoaded reports whether a Load has finished. Every Find_ method returns the first row whose
 * column equals the argument by ordinal string comparison, or null. Every FindAll_ method returns
 * a new list of all matches, empty when none match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
 
public class FamilyConfig
{
	public class Row
	{
		public string 名字;
		public string 地址;
		public string Icon;
		public string 类型;
		public string 数值;
		public string 描述;
	}

	/// <summary>
	/// One list instance lives as long as the object; GetRowList hands it out directly, so a later
	/// Load clears and refills the list that callers already hold.
	/// </summary>
	List<Row> rowList = new List<Row>();
	private bool isLoaded = false;
	
	public bool IsLoaded()
	{
		return this.isLoaded;
	}
	
	public List<Row> GetRowList()
	{
		return this.rowList;
	}
 
	public void Load(string csvtext)
	{
		this.rowList.Clear();
		string[][] grid = CsvParser.Parse(csvtext);
		// Starting at 1 skips the header row. Each data row needs at least six cells, or the index
		// at [5] throws, leaving the list partly filled and isLoaded unchanged.
		for (int i = 1; i < grid.Length; i++)
		{
			Row row = new Row();
			row.名字 = grid[i][0];
			row.地址 = grid[i][1];
			row.Icon = grid[i][2];
			row.类型 = grid[i][3];
			row.数值 = grid[i][4];
			row.描述 = grid[i][5];
			this.rowList.Add(row);
		}
		this.isLoaded = true;
	}
 
	public int NumRows()
	{
		return this.rowList.Count;
	}
 
	public Row GetAt(int i)
	{
		// Only indices at or past the end become null: with 3 rows, GetAt(3) returns null while
		// GetAt(2) returns the last row.
		if (this.rowList.Count <= i)
			return null;
		return this.rowList[i];
	}
	public Row Find_名字(string find)
	{
		return this.rowList.Find(x => x.名字 == find);
	}
	public List<Row> FindAll_名字(string find)
	{
		return this.rowList.FindAll(x => x.名字 == find);
	}
	public Row Find_地址(string find)
	{
		return this.rowList.Find(x => x.地址 == find);
	}
	public List<Row> FindAll_地址(string find)
	{
		return this.rowList.FindAll(x => x.地址 == find);
	}
	public Row Find_Icon(string find)
	{
		return this.rowList.Find(x => x.Icon == find);
	}
	public List<Row> FindAll_Icon(string find)
	{
		return this.rowList.FindAll(x => x.Icon == find);
	}
	public Row Find_类型(string find)
	{
		return this.rowList.Find(x => x.类型 == find);
	}
	public List<Row> FindAll_类型(string find)
	{
		return this.rowList.FindAll(x => x.类型 == find);
	}
	public Row Find_数值(string find)
	{
		return this.rowList.Find(x => x.数值 == find);
	}
	public List<Row> FindAll_数值(string find)
	{
		return this.rowList.FindAll(x => x.数值 == find);
	}
	public Row Find_描述(string find)
	{
		return this.rowList.Find(x => x.描述 == find);
	}
	public List<Row> FindAll_描述(string find)
	{
		return this.rowList.FindAll(x => x.描述 == find);
	}
}
