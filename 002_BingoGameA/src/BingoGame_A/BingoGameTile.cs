/*
 * One cell of the card. It holds its number and a 1-based index. When the game is not paused, a
 * click asks the manager whether its number has been drawn, and if so marks the tile and starts
 * the board's reward check for its index. ShowTip starts a tip animation when a matching ball
 * appears on an unmarked tile, and ShowLock is set by the board when a line completes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BingoGame_A
{
	public class BingoGameTile : MonoBehaviour
	{
		[SerializeField] private Button SelfButton;
		[SerializeField] private Text NumTxt;
		[SerializeField] private GameObject BingoObj;//连线图片
		[SerializeField] private GameObject LockObj;//lock图片
		[SerializeField] private Animator mAnimator;
		public int CurNum;
		public bool IsShowBingo;
		public bool IsShowLock;
		private int Index;

		private void Awake()
		{
			SelfButton.onClick.AddListener(CheckNumBingo);
			BingoGameManager.Instance.ShowTileNumTip += ShowTip;
		}

		public void SetIndex(int i)
		{
			// Stored 1-based so it matches the indexes in the reward line config.
			Index = i + 1;
		}

		public void SetMidIndex()
		{
			ShowBingoObj();
		}
		public void SetNum(int num)
		{
			CurNum = num;
			NumTxt.text = num.ToString();
			ResetData();
		}

		/// <summary>
		/// 每一轮bingo开始时候 重置状态
		/// </summary>
		public void ResetData()
		{
			BingoObj.SetActive(false);
			LockObj.SetActive(false);
			IsShowBingo = false;
			IsShowLock = false;
			mAnimator.SetBool("Tip", false);
		}


		/// <summary>
		/// 点击当前的bingo格子
		/// </summary>
		void CheckNumBingo()
		{
			if (BingoGameManager.Instance.IsGamePause)//暂停的时候返回不让其检测
				return;
			//检测现在数组上面是否存在此数值
			if (BingoGameManager.Instance.CheckIsInBallList(CurNum))
			{
				ShowBingoObj();
				BingoGameManager.Instance.CheckIsBingoReward(Index);
			}
		}

		/// <summary>
		/// 显示完成一个bingo状态以后的Lock特效
		/// </summary>
		public void ShowLock()
		{
			IsShowLock = true;
			LockObj.SetActive(true);
		}

		/// <summary>
		/// 显示提示点击的特效
		/// </summary>
		public void ShowTip(int num)
		{
			// Marked tiles get no tip, and marking clears the tip flag.
			if (num == CurNum && IsShowBingo == false)
			{
				mAnimator.SetBool("Tip", true);
			}
		}

		/// <summary>
		/// 显示达成Bingo棋子的状态
		/// </summary>
		public void ShowBingoObj()
		{
			IsShowBingo = true;
			mAnimator.SetBool("Tip", false);
			BingoObj.SetActive(true);
		}

	}
}
