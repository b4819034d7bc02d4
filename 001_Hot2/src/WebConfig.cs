/*
 * Holds a three-column CSV table (参数, 数值, 说明) in memory, separate from the JSON-based Hot2Config
 * of the same name. Load parses with CsvParser, skips the header row and keeps one Row per later
 * row. Find_ methods return the first exact match or null, and FindAll_ methods return a new list
 * of every match. Hot2ConfigTool.GetWebConfig2Key reads 数值 through Find_参数.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
 
public class WebConfig
{
	public class Row
	{
		public string 参数;
		public string 数值;
		public string 说明;
	}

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
		// The loop starts at 1 to skip the header. Rows with fewer than three cells throw here,
		// keeping the rows already added.
		for (int i = 1; i < grid.Length; i++)
		{
			Row row = new Row();
			row.参数 = grid[i][0];
			row.数值 = grid[i][1];
			row.说明 = grid[i][2];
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
		// With 3 rows, GetAt(3) returns null rather than throwing, because indices at or past the
		// end become null.
		if (this.rowList.Count <= i)
			return null;
		return this.rowList[i];
	}
	public Row Find_参数(string find)
	{
		return this.rowList.Find(x => x.参数 == find);
	}
	public List<Row> FindAll_参数(string find)
	{
		return this.rowList.FindAll(x => x.参数 == find);
	}
	public Row Find_数值(string find)
	{
		return this.rowList.Find(x => x.数值 == find);
	}
	public List<Row> FindAll_数值(string find)
	{
		return this.rowList.FindAll(x => x.数值 == find);
	}
	public Row Find_说明(string find)
	{
		return this.rowList.Find(x => x.说明 == find);
	}
	public List<Row> FindAll_说明(string find)
	{
		return this.rowList.FindAll(x => x.说明 == find);
	}
}
