/*
 * Runs the 5x5 card. On PrepareBingoGame it creates 25 tiles, gives each a number unique on the
 * card from its column's range, and registers the numbers with the manager, with the centre tile
 * pre-marked. When a clicked tile's number has been drawn, CheckBingoReward tests every winning
 * line through that tile. Each complete line that is not fully locked pauses the game, locks its
 * tiles one by one, shows the bingo banner and counts it, then finishes the round or unpauses.
 * SetCurBallNum seeds the manager's ball list with the numbers of randomly chosen lines so those
 * lines can be completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BingoGame_A
{
	/// <summary>
	/// 游戏中的对战面板
	/// </summary>
	public class BingoGameBoard : MonoBehaviour
	{
		[SerializeField] private Transform TilesRoot; //游戏中对战面板中格子的父集
		[SerializeField] private GameObject BingoObj; //连线提示
		[SerializeField] private GameObject FinishObj; //完成提示
		[SerializeField] private GameObject TilePrefab; //格子的预设
		private List<BingoGameTile> AllBingoTiles; //所有的格子
		private List<int> AllNumberList; //所有的格子上的数字
		/// <summary>
		/// Index i runs 0 to 24, and i % 5 gives the column, so each row of five reads B, I, N, G,
		/// O.
		/// </summary>
		private int AllNum = 25;//一个bingo面板总共所需的格子数量

		private void Awake()
		{
			AllBingoTiles = new List<BingoGameTile>();
			AllNumberList = new List<int>();
			BingoGameManager.Instance.PrepareBingoGame += CreateBoard;
			BingoGameManager.Instance.CheckBingoReward += CheckBingoReward;
			BingoGameManager.Instance.SetCurBallNum += SetCurBallNum;
		}

		#region OnStart
		/// <summary>
		/// 第一次布局对战面板
		/// </summary>
		void CreateBoard()
		{
			AllBingoTiles.Clear();
			AllNumberList.Clear();
			for (int i = 0; i < AllNum; i++)
			{
				BingoGameTile tile = Instantiate(TilePrefab, TilesRoot).GetComponent<BingoGameTile>();
				tile.SetIndex(i);
				AllBingoTiles.Add(tile);
				BingoBallType ballType = (BingoBallType)(i % 5);
				// GetNum rejects numbers already in AllNumberList, so every number on the card is
				// distinct.
				int num = GetNum(ballType);
				AllNumberList.Add(num);
				BingoGameManager.Instance.AddAllBoardNumList(num);
				tile.SetNum(num);
				// 25 / 2 is 12, so loop index 12 (tile index 13 after SetIndex adds one) is the
				// free centre. It is marked after SetNum, whose reset would otherwise clear the
				// mark.
				if (AllNum / 2 == i)
				{
					tile.SetMidIndex();
				}
			}

		}

		/// <summary>
		/// 根据列标识获取一个合理的数值
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>

		int GetNum(BingoBallType type)
		{
			//从规定范围中随机获取一个数字
			Vector2Int numRange = BingoGameManager.BingoGameNumTypeConfig.GetBallNumRange(type);
			int num = UnityEngine.Random.Range(numRange.x, numRange.y + 1);

			// Rerolls until unused, so each column's range must hold at least five values or this
			// loop never ends.
			while (AllNumberList.Contains(num))
			{
				num = UnityEngine.Random.Range(numRange.x, numRange.y + 1);
			}
			return num;
		}
		#endregion

		/// <summary>
		/// 检查某个格子是否获得了bingo奖励
		/// </summary>
		public void CheckBingoReward(int ClickIndex)
		{
			//获取下标可以得到的所有中奖列表中的索引
			List<List<int>> rewardlists = BingoGameManager.BingoGameRewardListConfig.GetRewardIndexList(ClickIndex);
			// ClickIndex is the tile's 1-based index. A line pays only when every tile in it shows
			// bingo, and each complete line is handled separately.
			for (int l = 0; l < rewardlists.Count; l++)
			{
				List<int> rewardlist = rewardlists[l];
				bool isCanBingo = true;
				for (int i = 0; i < rewardlist.Count; i++)
				{
					int index = rewardlist[i];
					if (GetTileForIndex(index).IsShowBingo == false)
					{
						isCanBingo = false;
					}
				}
				if (isCanBingo)
				{
					ShowBingoReward(rewardlist);
				}
			}
		}

		void ShowBingoReward(List<int> rewardlist)
		{
			//先检测是否lock已经播放过
			bool isShowAllLock = true;
			// A line whose tiles are all locked has already paid, so it is skipped. A new line
			// that shares some locked tiles still plays.
			for (int i = 0; i < rewardlist.Count; i++)
			{
				if (GetTileForIndex(rewardlist[i]).IsShowLock == false)
				{
					isShowAllLock = false;
				}
			}
			if (isShowAllLock == false)
			{
				//播放lock
				StartCoroutine(ShowBingoLock(rewardlist));
			}
		}


		IEnumerator ShowBingoLock(List<int> rewardlist)
		{
			// Pausing stops ball drawing and tile clicks until ShowBingoMask unpauses or the game
			// ends.
			BingoGameManager.Instance.IsGamePause = true;

			for (int i = 0; i < rewardlist.Count; i++)
			{
				GetTileForIndex(rewardlist[i]).ShowLock();
				yield return new WaitForSeconds(0.3f);
			}
			StartCoroutine(ShowBingoMask());
		}

		IEnumerator ShowBingoMask()
		{
			// If another line's banner is still showing, this waits for it, so simultaneous bingos
			// show and count one after another.
			yield return new WaitUntil(() => { return BingoObj.activeSelf == false; });
			BingoObj.SetActive(true);
			BingoGameManager.Instance.GameBingoCount++;
			yield return new WaitForSeconds(1.5f);
			// Reaching the maximum goes to the finish banner and game over, which keeps the game
			// paused.
			bool isfinish = BingoGameManager.Instance.CheckIsFinishBingo();
			BingoObj.SetActive(false);
			if (isfinish)
			{
				StartCoroutine(ShowFinishMask());
			}
			else
			{
				BingoGameManager.Instance.IsGamePause = false;
			}
		}
		
		IEnumerator ShowFinishMask()
		{
			yield return new WaitUntil(() => { return FinishObj.activeSelf == false; });
			FinishObj.SetActive(true);
			yield return new WaitForSeconds(1.5f);
			BingoGameManager.Instance.ShowGameOver();
		}


		/// <summary>
		/// 根据奖励序列上的索引返回bingo格子上的数字
		/// </summary>
		/// <param name="rewardList"></param>
		/// <returns></returns>
		List<int> GetBallRewardListNum(List<int> rewardList)
		{
			List<int> rewardNumList = new List<int>();
			for (int i = 0; i < rewardList.Count; i++)
			{
				BingoGameTile tile = GetTileForIndex(rewardList[i]);
				rewardNumList.Add(tile.CurNum);
			}
			return rewardNumList;
		}

		/// <summary>
		/// 根据当前bingo可以形成的数量提取出合法数值的列表
		/// </summary>
		/// <param name="CurBallBingoCount"></param>
		void SetCurBallNum(int CurBallBingoCount)
		{
			// Picks CurBallBingoCount distinct lines and adds their tile numbers to the manager's
			// ball list.
			List<List<int>> lists =BingoGameManager.BingoGameRewardListConfig.GetRandomRewardList(CurBallBingoCount);
			for (int i = 0; i < lists.Count; i++)
			{
				List<int> rewardList = lists[i];
				List<int> numlist = GetBallRewardListNum(rewardList);
				numlist.ForEach((c) => { BingoGameManager.Instance.AddCurBallNumListNum(c); });
			}
		}

		BingoGameTile GetTileForIndex(int index)
		{
			// Tile and reward indexes are 1-based, so index 1 maps to AllBingoTiles[0].
			return AllBingoTiles[index - 1];
		}
	}

}
