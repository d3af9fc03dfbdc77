/*
 * Keeps item amounts keyed by integer id. Add creates or increases an entry. Subtract throws if
 * the result would go below zero and does nothing for an unknown id. EnoughAmount reports false
 * for an unknown id, and Get returns 0 for one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WELSANIA.Core.Depot {
[Serializable]
public class Items
{
	private readonly Dictionary<int, int> items = new Dictionary<int, int>();
	public Items ()
	{
	}

	public void Add(int id, int value) {
		if (items.TryGetValue(id, out int amount)) {
			items[id] = amount + value;
		} else {
			items.Add(id, value);
		}
	}

	public void Subtract(int id, int value) {
		if (items.TryGetValue(id, out int amount)) {
			int result = amount - value;
			if (result < 0) {
				throw new Exception($"Not enough amount ({amount}) to spend ({value}) of item id - {id}");
			}
			items[id] = result;
		}
	}

	public bool EnoughAmount(int id, int value) {
		if (items.TryGetValue(id, out int amount)) {
			return amount >= value;
		}
		return false;
	}

	public int Get(int id)
	{
		items.TryGetValue(id, out int amount);
		return amount;
	}
}
}
