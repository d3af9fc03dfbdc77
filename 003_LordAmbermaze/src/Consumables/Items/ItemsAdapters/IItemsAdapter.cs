/*
 * Declares TakeItem with the same shape as IItemsManager.TakeItem.
 */
using LordAmbermaze.Consumables.Items;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items.ItemsAdapters
{
	public interface IItemsAdapter
	{
		void TakeItem(Item item, Vector2 pos);
	}
}
