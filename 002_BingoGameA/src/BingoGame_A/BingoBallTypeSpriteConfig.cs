/*
 * Asset that maps each ball type to a sprite. GetBallTypeSprite returns the sprite of the first
 * entry whose BallType matches, and the manager logs when no named entry is found.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace BingoGame_A
{
	[Serializable]
	public struct BallTypeSpriteData
	{
		public string Name;
		public BingoBallType BallType;
		public Sprite Sprite;
	}

	public class BingoBallTypeSpriteConfig : ScriptableObject
	{
		[SerializeField] private List<BallTypeSpriteData> datas;
		private BallTypeSpriteData GetData(BingoBallType ballType)
		{
			// Find returns a default struct when nothing matches, so an empty Name marks a missing
			// entry and the Sprite returned is then null.
			BallTypeSpriteData data = datas.Find((c) => { return c.BallType == ballType; });
			if (string.IsNullOrEmpty(data.Name))
			{
				BingoGameManager.Instance.Log($"{nameof(BingoBallTypeSpriteConfig)}没有类型为{ballType}在的配置");
			}
			return data;
		}

		public Sprite GetBallTypeSprite(BingoBallType ballType)
		{
			return GetData(ballType).Sprite;
		}
	}
}
