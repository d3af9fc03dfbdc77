/*
 * Declares a health display sized by Init's maximum and updated with a float value.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IHealthUI
	{
		void UpdateHP(float currentHealth);
		void Init(int maxHealth);
		void Hide();
	}
}
