/*
 * Singleton that runs a round and links the components through events. Start creates the game
 * panel and starts a round one second later. BingoGameProgress resets counters, raises
 * PrepareBingoGame so the board builds and registers its numbers, shows the start tip, waits 1.1
 * seconds, then raises StartBuildBall. The ball column then calls SetCurBallNumList, which seeds
 * numbers from winning lines through the board and tops the list up with random numbers.
 * IsGamePause and GameBingoCount are shared and changed directly by the board and ball column, and
 * the configs are reached through static properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BingoGame_A
{
	public class BingoGameManager : MonoManagerBase<BingoGameManager>
	{
		public event Action<int> CheckBingoReward;
		public event Action PrepareBingoGame;
		public event Action StartBuildBall;
		public event Func<int, bool> CheckInBallList;
		public event Action<int> ShowTileNumTip;
		public event Action<int> SetCurBallNum;
		public event Action ShowGameStartTip;
		public event Action ShowGameOverTip;

		/// <summary>
		/// Set by the board's bingo animation, ShowGameOver and ShowAddBall, and read by the ball
		/// column and tiles.
		/// </summary>
		public bool IsGamePause = false;
		public int GameBingoCount = 0;

		[SerializeField] private Transform mCanvas;
		[SerializeField] private GameObject mBingoGamePanel;

		[SerializeField] private int BingoMinCount;//一轮玩游戏最低达成bingo的次数（默认1次）
		[SerializeField] private int GameBingoMaxCount;//一轮游戏里可以达成bingo的总次数（默认两次）

		[SerializeField] private BingoGameNumTypeConfig bingoGameNumTypeConfig;
		[SerializeField] private BingoBallTypeSpriteConfig bingoBallTypeSpriteConfig;
		[SerializeField] private BingoGameRewardListConfig bingoGameRewardListConfig;

		[SerializeField] private bool IsDebugLog;//是否开启调试
		/// <summary>
		/// Holds the distinct board numbers added by the board while it builds the card.
		/// </summary>
		private List<int> AllBoardNumList;           //所有已经生成的球的序列
		/// <summary>
		/// Set to BingoMinCount on each reset, this is how many winning lines get seeded into the
		/// ball list.
		/// </summary>
		private int CurBallBingoCount;              //当前出的球可以达成bingo的次数
		private List<int> CurBallNumList;//当前能出的球的数字
		private Coroutine _BingoGameProgress;

		protected override void Awake()
		{
			base.Awake();
			InitData();
		}

		private void Start()
		{
			StartCoroutine(waitManagerInit());
        }

		IEnumerator waitManagerInit()
        {
			Instantiate(mBingoGamePanel, mCanvas);
			yield return new WaitForSeconds(1f);
			BingoGameManager.Instance.StartBingoGame();
		}

		public static BingoGameNumTypeConfig BingoGameNumTypeConfig
		{
			get { return BingoGameManager.Instance.bingoGameNumTypeConfig; }
		}

		public static BingoBallTypeSpriteConfig BingoBallTypeSpriteConfig
		{
			get { return BingoGameManager.Instance.bingoBallTypeSpriteConfig; }
		}
		public static BingoGameRewardListConfig BingoGameRewardListConfig
		{
			get { return BingoGameManager.Instance.bingoGameRewardListConfig; }
		}




		public void Log(string msg)
        {
            if (IsDebugLog)
            {
				Debug.Log(msg);
            }
        }


        public void LogWarning(string msg)
        {
			if (IsDebugLog)
			{
				Debug.LogWarning(msg);
			}
		}

		/// <summary>
		/// 初始化数据
		/// </summary>
		void InitData()
		{
			AllBoardNumList = new List<int>();
			CurBallNumList = new List<int>();
			GameBingoCount = 0;
		}

		void ResetData()
		{
			AllBoardNumList.Clear();
			CurBallNumList.Clear();
			GameBingoCount = 0;
			// Each round starts by seeding the minimum number of guaranteed bingo lines.
			CurBallBingoCount = BingoMinCount;
		}

		public void StartBingoGame()
		{
			StopBingoGameProgress();
			_BingoGameProgress = StartCoroutine(BingoGameProgress());
		}

		void StopBingoGameProgress()
		{
			if (_BingoGameProgress != null)
				StopCoroutine(_BingoGameProgress);
		}

		IEnumerator BingoGameProgress()
		{
			ResetData();
			// The board must register its numbers before StartBuildBall, because SetCurBallNumList
			// reads AllBoardNumList.
			PrepareBingoGame?.Invoke();
			ShowGameStartTip?.Invoke();
			yield return new WaitForSeconds(1.1f);
			StartBuildBall?.Invoke();
		}

		/// <summary>
		/// 如果棋盘点击到了 就检测当前最新的球的列表中是否存在相同的数值
		/// </summary>
		public bool CheckIsInBallList(int num)
		{
			// Invoke without a null check needs a subscribed ball column, and with several
			// handlers only the last handler's result is returned.
			return CheckInBallList.Invoke(num);
		}
		/// <summary>
		/// 如果点击棋盘上的方格是正确的格子 调用奖励检测
		/// </summary>
		/// <param name="index"></param>
		public void CheckIsBingoReward(int index)
		{
			CheckBingoReward?.Invoke(index);
		}

		/// <summary>
		/// 当小球出现时 像棋盘发送通知 判断是否需要棋盘中的方格抖动提示
		/// </summary>
		/// <param name="num"></param>
		public void ShowBallNumTip(int num)
		{
			ShowTileNumTip?.Invoke(num);
		}

		/// <summary>
		/// 获取棋盘格子里的数字列表
		/// </summary>
		/// <returns></returns>
		public List<int> GetBingoBoardList()
		{
			// Returns a copy, so callers cannot change the board list.
			return new List<int>(AllBoardNumList);
		}

		/// <summary>
		/// 棋盘格子里的数字列表
		/// </summary>
		/// <param name="num"></param>
		public void AddAllBoardNumList(int num)
		{
			if (!AllBoardNumList.Contains(num))
				AllBoardNumList.Add(num);
		}



		public List<int> SetCurBallNumList(int allBallCount)
		{
			// The board first adds the numbers of the seeded lines, for example one five-tile line
			// adds five numbers.
			SetCurBallNum?.Invoke(CurBallBingoCount);
			//到这里为止整理出来当前能出的球的列表
			if (CurBallNumList.Count == allBallCount)
			{
				//数量相同就不用修改
				return CurBallNumList;
			}
			else if (CurBallNumList.Count < allBallCount)
			{
				//少的数量为
				int lackCount = allBallCount - CurBallNumList.Count;
				//生成可以补充的序列值
				for (int i = 0; i < lackCount; i++)
				{
					int num;
					// Both candidate lists are rebuilt each pass without the numbers already
					// chosen and then shuffled. Element i comes from the full range on a coin
					// flip, or when the board list is too short, so no number is added twice.
					List<int> allRangeNumList = getAllrangeSubBingo();
					List<int> boardNumList = getBoardNumRangeSubBingo();
					if (UnityEngine.Random.Range(0, 2) > 0 || boardNumList.Count - 1 < i)
					{
						num = allRangeNumList[i];
					}
					else
					{
						num = boardNumList[i];
					}
					//添加补充
					AddCurBallNumListNum(num);
				}
			}
			else
			{
				// Seeded numbers past allBallCount are dropped from the end, so some seeded lines
				// may become impossible. Mathf.Max treats a negative count as zero.
				LogWarning("本次出球数量过少，无法达到指定最小的bingo次数");
				//太多就移除后面多余的
				while (CurBallNumList.Count > Mathf.Max(allBallCount, 0))
				{
					CurBallNumList.RemoveAt(CurBallNumList.Count - 1);
				}
			}
			return CurBallNumList;
		}



		/// <summary>
		/// 添加当前所有球的数字列表
		/// </summary>
		/// <param name="num"></param>
		public void AddCurBallNumListNum(int num)
		{
			// Lines that share a tile add that number only once.
			if (!CurBallNumList.Contains(num))
				CurBallNumList.Add(num);
		}


		List<int> getAllrangeSubBingo()
		{
			// Copies the config's cached list so the removals below do not change it.
			List<int> list = new List<int>(BingoGameNumTypeConfig.AllBallNumList);
			for (int i = 0; i < list.Count; i++)
			{
				//检测如果当前提取出了一个相同的
				if (CurBallNumList.Contains(list[i]))
				{
					list.RemoveAt(i);
					// Stepping back after RemoveAt keeps the next element from being skipped.
					i--;
				}
			}
			list = list.OrderBy((c) => { return UnityEngine.Random.Range(0f, 1f); }).ToList();
			return list;
		}

		List<int> getBoardNumRangeSubBingo()
		{
			List<int> list = new List<int>(AllBoardNumList);
			for (int i = 0; i < list.Count; i++)
			{
				//检测如果当前提取出了一个相同的
				if (CurBallNumList.Contains(list[i]))
				{
					list.RemoveAt(i);
					i--;
				}
			}
			list = list.OrderBy((c) => { return UnityEngine.Random.Range(0f, 1f); }).ToList();
			return list;
		}

		public bool CheckIsFinishBingo()
		{
			// Checked after each bingo banner and after the last ball is drawn.
			return GameBingoCount >= GameBingoMaxCount;
		}
		/// <summary>
		/// 达成固定bingo 弹出结束页面
		/// </summary>
		public void ShowGameOver()
		{
			IsGamePause = true;
			// With at least one bingo this only logs, and otherwise it raises ShowGameOverTip for
			// the panel's animation.
			if (GameBingoCount >= 1)
			{
				//到达改两次提示的界面
				Log("转盘");
			}
			else
			{
				ShowGameOverTip?.Invoke();
			}
		}


		public void ShowAddBall()
		{
			// Pauses the game and only logs, so drawing stays stopped.
			IsGamePause = true;
			Log("加球弹窗");
		}
	}

}
