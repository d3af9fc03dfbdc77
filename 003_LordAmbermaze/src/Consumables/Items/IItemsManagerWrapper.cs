/*
 * Exposes a concrete ItemsManager through a read-only property.
 */
using LordAmbermaze.Consumables.Items.ItemsAdapters;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
	public interface IItemsManagerWrapper
	{
		ItemsManager ItemsManager { get; }
	}
}
