/*
 * Declares integer shield with current and maximum values, Init with a transform and max HP, a
 * ChangeShield that returns an int, and a TrySpendShield that returns a bool.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IShield
	{
		int CurrentShield { get; }
		int MaxShield { get; }
		void Init(Transform parentTransform, int maxHp);
		int ChangeShield(int amount);
		bool TrySpendShield(int amount);
	}
}
