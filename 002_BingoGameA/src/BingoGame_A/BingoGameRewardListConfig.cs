/*
 * Asset that lists the winning lines, each as a list of 1-based tile indexes. The board calls
 * GetRewardIndexList to find the lines through a clicked tile and GetRandomRewardList to choose
 * the lines whose numbers are seeded into the ball list. GetOneRewardList picks a single line at
 * random, and AddRewardList appends a line.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace BingoGame_A
{
	[Serializable]
	public struct BingoRewardListData
	{
		public string Name;
		/// <summary>
		/// Holds 1-based tile indexes, matching BingoGameTile's Index.
		/// </summary>
		public List<int> RewardIndexList;
	}


	/// <summary>
	/// 奖励序列的生成配置表
	/// </summary>
	public class BingoGameRewardListConfig : ScriptableObject
	{
		[SerializeField] private List<BingoRewardListData> datas;

        /// <summary>
        /// 根据下标获取当前下标可以获取的奖励列表
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public List<List<int>> GetRewardIndexList(int index)
		{
            List<List<int>> list = new List<List<int>>();
			for (int i = 0; i < datas.Count; i++)
			{
				//获取当前的列表
				List<int> temp = datas[i].RewardIndexList;
				if (temp.Contains(index))
				{
					// Adds the config's own list object, not a copy, so callers must not change
					// it.
					list.Add(temp);
				}
			}
			return list;
		}

        /// <summary>
        /// 添加奖励数据（工具方法）
        /// </summary>
        /// <param name="data"></param>
		public void AddRewardList(BingoRewardListData data)
        {
			if (datas == null)
				datas = new List<BingoRewardListData>();
			datas.Add(data);
		}

		/// <summary>
		/// 随机返回一种奖励列表
		/// </summary>
		/// <returns></returns>
        public List<int> GetOneRewardList()
        {
			int index = UnityEngine.Random.Range(0, datas.Count);
			return datas[index].RewardIndexList;
		}

        /// <summary>
        /// 随机返回指定数量不重复的奖励列表
        /// </summary>
        /// <returns></returns>
        public List<List<int>> GetRandomRewardList(int num)
        {
			List<List<int>> list = new List<List<int>>();
			//获取随机不重复列表
			List<int> indexlist = new List<int>();
            for (int i = 0; i < datas.Count; i++)
            {
				indexlist.Add(i);
            }
			// Shuffling the indexes 0 to Count-1 makes the chosen lines distinct, and num must not
			// exceed datas.Count or the indexing below fails.
			indexlist = indexlist.OrderBy((c) => { return UnityEngine.Random.Range(0f, 1f); }).ToList();
			for (int i = 0; i < num; i++)
			{
				var temp = datas[indexlist[i]].RewardIndexList;
				list.Add(temp);
			}
			return list;
		}
    }
}
