/*
 * Describes a cost as a storage type, a key and an amount, checked and taken through the Storage
 * singleton. Spend deducts only Inventory and Resources and ignores other types. Checking
 * EnoughAmount first avoids the exception Items.Subtract throws on a shortfall.
 */
using UnityEngine;
using WELSANIA.Core.Depot;


namespace WELSANIA.Core
{
[System.Serializable]
public class Price
{
	[SerializeField] protected StorageType storage;
	[SerializeField] protected string key;
	[SerializeField] protected float value;

	public Price(StorageType storage, string key, float value) {
		this.storage = storage;
		this.key = key;
		this.value = value;
	}

	public void Spend()
	{
		if (storage == StorageType.Inventory || storage == StorageType.Resources)
		{
			Storage.Instance.Subtract(storage, key, value);
		}
	}

	public static void Spend(Price[] prices)
	{
		if (prices == null) {
			return;
		}
		foreach(Price price in prices) {
			price.Spend();
		}
	}

	public bool EnoughAmount() {
		return Storage.Instance.EnoughAmount(storage, key, value);
	}

	public float GetAmount() { return value; }
}
}
