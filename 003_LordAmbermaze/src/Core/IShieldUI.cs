/*
 * Declares a shield display set up with max shield and max HP.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IShieldUI
	{
		void UpdateShield(float currentShield);
		void Init(int maxShield, int maxHp);
		void Hide();
	}
}
