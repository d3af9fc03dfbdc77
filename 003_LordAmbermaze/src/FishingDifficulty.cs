/*
 * Lists three fishing levels. Easy is 0 and the default.
 */
using UnityEngine;

namespace LordAmbermaze
{
	public enum FishingDifficulty
	{
		Easy,
		Medium,
		Hard
	}
}
