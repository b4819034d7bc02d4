/*
 * Shows one drawn ball. SetBallInfo stores the number and asks the number-type config for its
 * column type, then RefreshUI shows the number, the type's sprite at native size and a full bar.
 * BingoGameBallCol then redraws that bar through SetProgressFill until the next ball is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BingoGame_A
{
	public class BingoGameBall : MonoBehaviour
	{
		[SerializeField] private Image ProgressFill;//出号的进度条
		[SerializeField] private Image BallIcon;   //球的图片
		[SerializeField] private Text BallNumTxt;      //球上面的号码数量
		private BingoBallType BallType;
		private int BallNum;

		/// <summary>
		/// 通过数字生成球体时用
		/// </summary>
		/// <param name="num"></param>
		public void SetBallInfo(int num)
		{
			BallNum = num;
			BallType = BingoGameManager.BingoGameNumTypeConfig.GetBallType(BallNum);
			RefreshUI();
		}

		void RefreshUI()
		{
			BallNumTxt.text = BallNum.ToString();
			BallIcon.sprite = BingoGameManager.BingoBallTypeSpriteConfig.GetBallTypeSprite(BallType);
			BallIcon.SetNativeSize();
			// The bar starts full when a ball appears, and the column's coroutine then sets it to
			// elapsed time divided by BallShowTime each frame.
			SetProgressFill(1f);
		}

		/// <summary>
		/// 设置显示距离下一个球出来的时间
		/// </summary>
		/// <param name="ratio"></param>
		public void SetProgressFill(float ratio)
		{
			ProgressFill.fillAmount = ratio;
		}
	}
}
