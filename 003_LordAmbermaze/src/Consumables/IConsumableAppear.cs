/*
 * Declares Appear, which takes a position and an Action callback.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
	public interface IConsumableAppear
	{
		void Appear(Vector2 position, Action callback);
	}
}
