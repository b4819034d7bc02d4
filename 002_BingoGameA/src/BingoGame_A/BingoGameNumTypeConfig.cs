/*
 * Asset that holds the full ball number range and a number range for each ball type. GetBallType
 * returns the type of the first range containing a number, GetBallNumRange returns a type's range,
 * and AllBallNumList lazily lists every number in the full range. Missing entries are logged
 * through the manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BingoGame_A
{
    [Serializable]
    public struct NumTypeData
    {
		public string Name;
		public BingoBallType BallType;
		/// <summary>
		/// Inclusive bounds: x is the lowest number of the type and y the highest.
		/// </summary>
		public Vector2Int Number;
    }

    public class BingoGameNumTypeConfig : ScriptableObject
    {
		[SerializeField] private Vector2Int allBallNumRange;
		[SerializeField] private List<NumTypeData> datas;

		private List<int> allBallNumList;
		public Vector2Int AllBallNumRange { get { return allBallNumRange; } }
		public List<int> AllBallNumList
        {
            get
            {
                // Built on first read and rebuilt while empty, for example a range of (1, 75)
                // gives the numbers 1 through 75.
                if (allBallNumList == null || allBallNumList.Count <= 0)
                {
					allBallNumList = new List<int>();
					for (int i = AllBallNumRange.x; i <= AllBallNumRange.y; i++)
					{
						allBallNumList.Add(i);
					}
                }
                return allBallNumList;
            }
        }

		private NumTypeData GetData(int num)
		{
			NumTypeData data= datas.Find((c) => { return c.Number.x <= num && num <= c.Number.y; });
            // With no match Find returns a default struct, so callers get type B, the enum's zero
            // value, and a range of (0, 0).
            if (string.IsNullOrEmpty(data.Name))
            {
				BingoGameManager.Instance.Log($"{nameof(BingoGameNumTypeConfig)}没有数字{num}在范围内的配置");

			}
			return data;
		}

		private NumTypeData GetData(BingoBallType ballType)
		{
			NumTypeData data = datas.Find((c) => { return c.BallType == ballType; });
			if (string.IsNullOrEmpty(data.Name))
			{
				BingoGameManager.Instance.Log($"{nameof(BingoGameNumTypeConfig)}没有类型为{ballType}的配置");
			}
			return data;
		}
		public BingoBallType GetBallType(int num)
		{
			return GetData(num).BallType;
		}

		public Vector2Int GetBallNumRange(BingoBallType ballType)
        {
			return GetData(ballType).Number;
        }
	}
}
