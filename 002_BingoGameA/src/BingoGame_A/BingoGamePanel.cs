/*
 * Plays the start and game-over tip animations by setting Animator triggers when the manager
 * raises ShowGameStartTip and ShowGameOverTip.
 */
using UnityEngine;

namespace BingoGame_A
{
	public class BingoGamePanel : MonoBehaviour
	{
		[SerializeField] private Animator GameTipAnimator;
		private void Awake()
		{
			BingoGameManager.Instance.ShowGameStartTip += ShowGameStart;
			BingoGameManager.Instance.ShowGameOverTip += ShowGameOver;
		}

		void ShowGameOver()
		{
			GameTipAnimator.SetTrigger("GameOver");
		}
		void ShowGameStart()
		{
			GameTipAnimator.SetTrigger("GameStart");
		}
	}
}
