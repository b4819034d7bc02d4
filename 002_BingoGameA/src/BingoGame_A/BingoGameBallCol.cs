/*
 * Draws the round's balls. Awake subscribes CreateBingoBall to the manager's StartBuildBall event
 * and CheckIsInBallList to its CheckInBallList event. A single coroutine resets the column, takes
 * the number list from the manager and shuffles it, then shows one ball at a time, recording each
 * number and telling tiles to play their tip animation. It waits BallShowTime, scaled by the
 * chosen speed, between balls and stalls while IsGamePause is set. After the last ball it either
 * ends the game or asks for more balls, and ball objects are pooled under BallRoot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BingoGame_A
{
	public class BingoGameBallCol : MonoBehaviour
	{
		[SerializeField] private Text CurBallCountTxt; //出球进度
		[SerializeField] private Text CurSpeedTxt; //出球速度
		[SerializeField] private Button ChangeSpeedButton;
		[SerializeField] private Transform BallRoot;   //球生成的位置
		[SerializeField] private GameObject BingoBall;//球的预设
		[SerializeField] private int AllBingoBallCount; //最多出球数量
		[SerializeField] private float BallShowTime; //球出现后距离下一个球出现的时间
		[SerializeField] private int BallShowCount; //球显示的数量
		/// <summary>
		/// Numbers drawn so far this round, read by tile clicks through CheckIsInBallList and
		/// cleared in ResetBalls.
		/// </summary>
		private List<int> AllNumList; //所有已经生成的球的序列
		private List<BingoGameBall> BingoGameBallList;
		private int CurBall;
		private int CurSpeed = 1;
		private Coroutine _BuildBingoBall;
		private void Awake()
		{
			BingoGameBallList = new List<BingoGameBall>();
			AllNumList = new List<int>();
			BingoGameManager.Instance.StartBuildBall += CreateBingoBall;
			BingoGameManager.Instance.CheckInBallList += CheckIsInBallList;
			ChangeSpeedButton.onClick.AddListener(ChangeSpeed);

		}

		void ChangeSpeed()
		{
			// Speed cycles 1, 2, 3, then back to 1, and GetRealSpeed turns these into multipliers
			// of 1, 1.5 and 2.
			CurSpeed++;
			if (CurSpeed == 4)
			{
				CurSpeed = 1;
			}
			RefreshUI();
		}

		void RefreshUI()
		{
			// Shows the balls still to come, for example 30 total with 12 drawn displays 18.
			CurBallCountTxt.text = (AllBingoBallCount - CurBall).ToString();
			CurSpeedTxt.text = "x" + CurSpeed.ToString();
		}

		/// <summary>
		/// 组件游戏后调用
		/// </summary>
		void ResetBalls()
		{
			CurSpeed = 1;
			CurBall = 0;
			AllNumList.Clear();
			//清空父物体
			for (int i = 0; i < BallRoot.childCount; i++)
			{
				// Balls are only hidden, not destroyed, so GetBall can reuse them.
				BallRoot.GetChild(i).gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 获取球的列表
		/// </summary>
		void CreateBingoBall()
		{
			// Stopping first keeps only one drawing coroutine running if StartBuildBall fires
			// again.
			StopBuildBingoBall();
			_BuildBingoBall = StartCoroutine(BuildBingoBall());
		}

		void StopBuildBingoBall()
		{
			if (_BuildBingoBall != null)
			{
				StopCoroutine(_BuildBingoBall);
			}
		}

		IEnumerator BuildBingoBall()
		{
			ResetBalls();
			RefreshUI();
			CurBall = 0;
			//根据所得球的配置 获取球的结果
			List<int> ballNumList = BingoGameManager.Instance.SetCurBallNumList(AllBingoBallCount);
			// Shuffled by a random key drawn once per number, so the ordering stays consistent.
			ballNumList = ballNumList.OrderBy((c) => { return Random.Range(0f, 1f); }).ToList();

			while (CurBall < AllBingoBallCount)
			{
				// Waits before each draw so no ball appears while a bingo animation or popup has
				// paused the game.
				yield return new WaitUntil(() => { return BingoGameManager.Instance.IsGamePause == false; });
				BingoGameBall ball = GetBall();
				int ballNum = ballNumList[CurBall];
				AllNumList.Add(ballNum);
				ball.SetBallInfo(ballNum);
				// Raises the manager's tip event so tiles holding this number start their tip
				// animation.
				BingoGameManager.Instance.ShowBallNumTip(ballNum);
				CurBall++;
				RefreshUI();
				//等待暂停结束
				float time = 0;
				while (time < BallShowTime)
				{
					yield return new WaitUntil(() => { return BingoGameManager.Instance.IsGamePause == false; });
					yield return new WaitForEndOfFrame();
					// Time advances by frame time times the multiplier, so with BallShowTime 3 at
					// x2 the next ball comes after about 1.5 seconds. Paused frames add nothing
					// because the pause wait comes first.
					time += Time.deltaTime * GetRealSpeed();
					float ratio = time / BallShowTime;
					ball.SetProgressFill(ratio);
				}
			}
			yield return new WaitForSeconds(0.5f);
			// Enough bingos ends the game, otherwise the add-ball popup is shown, and both paths
			// set IsGamePause.
			if (BingoGameManager.Instance.CheckIsFinishBingo())
			{
				BingoGameManager.Instance.ShowGameOver();
			}
			else
			{
				BingoGameManager.Instance.ShowAddBall();
			}
		}

		float GetRealSpeed()
		{
			switch (CurSpeed)
			{
				case 1:
					return 1;
				case 2:
					return 1.5f;
				case 3:
					return 2;
				default:
					return 1;
			}
		}

		BingoGameBall BuildOneBingoBall()
		{
			return GetBall();
		}



		BingoGameBall GetBall()
		{
			BingoGameBall bingoGameBall = null;
			// Reuses the first inactive pooled ball and only instantiates a new one when none is
			// free.
			bingoGameBall = BingoGameBallList.Find((c) => { return !c.gameObject.activeSelf; });
			if (bingoGameBall == null)
			{

				bingoGameBall = Instantiate(BingoBall, BallRoot).GetComponent<BingoGameBall>();
				BingoGameBallList.Add(bingoGameBall);
			}
			// The newest ball becomes the first child, and CheckPosBallCount then hides children
			// past BallShowCount. For example, with BallShowCount 5 the sixth child is hidden and
			// can be reused.
			bingoGameBall.transform.SetAsFirstSibling();
			bingoGameBall.gameObject.SetActive(true);
			CheckPosBallCount();
			return bingoGameBall;
		}

		void CheckPosBallCount()
		{
			for (int i = 0; i < BallRoot.childCount; i++)
			{
				if (i >= BallShowCount)
				{
					BallRoot.GetChild(i).gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// 判断某个数值在不在当前的所有生成的球中
		/// </summary>
		/// <returns></returns>
		public bool CheckIsInBallList(int num)
		{
			// Linear scan of the drawn numbers, reached from tile clicks through the manager's
			// CheckInBallList event.
			for (int i = 0; i < AllNumList.Count; i++)
			{
				if (AllNumList[i] == num)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 获取一个合理的球的数字
		/// </summary>
		/// <returns></returns>
		int GetBallNum()
		{
			// Half the time this picks one of the board's numbers, falling back to the full range
			// when the board list is empty. Random.Range with ints excludes its maximum, so the +1
			// includes ballRange.y.
			Vector2Int ballRange = BingoGameManager.BingoGameNumTypeConfig.AllBallNumRange;
			List<int> boardList = BingoGameManager.Instance.GetBingoBoardList();
			bool isChooseBoardNum = Random.Range(0, 2) > 0;
			if (boardList.Count <= 0)
			{
				isChooseBoardNum = false;
			}

			if (isChooseBoardNum)
			{
				//从板子的列表中选取一个
				int index = Random.Range(0, boardList.Count);
				return boardList[index];
			}
			else
			{
				//从完整的列表中选取一个
				return Random.Range(ballRange.x, ballRange.y + 1);
			}
		}
	}
}
