/*
 * Declares integer mana with current and maximum values, Init, and a ChangeMana that returns an
 * int.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IMana
	{
		int CurrentMana { get; }
		int MaxMana { get; }
		void Init(Transform parentTransform);
		int ChangeMana(int amount);
	}
}
