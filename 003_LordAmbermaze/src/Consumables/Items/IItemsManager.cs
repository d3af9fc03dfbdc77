/*
 * Declares taking an Item at a position and using an item with a callback.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
	public interface IItemsManager
	{
		void TakeItem(Item item, Vector2 position);
		void UseItem(Action callback);
	}
}
