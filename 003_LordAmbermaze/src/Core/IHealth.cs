/*
 * Declares health with a float current value and an int maximum, an OnChangeHp event, Init, Kill
 * and Hide. ChangeHealth returns a float and can ignore the shield, which it does not by default.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IHealth
	{
		float CurrentHealth { get; }
		int MaxHealth { get; }
		event Action OnChangeHp;
		void Init(Transform parentTransform);
		float ChangeHealth(float amount, bool ignoreShield = false);
		void Kill();
		void Hide();
	}
}
