/*
 * Defines the five ball column types, which BingoGameBoard picks by casting each tile's column
 * index 0 to 4.
 */
using UnityEngine;

namespace BingoGame_A
{
	public enum BingoBallType
	{
		B, I, N, G, O
	}
}
