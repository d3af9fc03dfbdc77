/*
 * Lists five puzzle colours. green is 0 and the default.
 */
using UnityEngine;

namespace LordAmbermaze
{
	public enum PuzzleColor
	{
		green,
		red,
		yellow,
		pink,
		blue
	}
}
