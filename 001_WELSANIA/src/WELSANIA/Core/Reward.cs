/*
 * Describes a grant as a storage type, a key and an amount, applied through Storage.assign, which
 * adds the amount and fires a change event. Claim invokes the optional UnityEvent first, and the
 * static form claims each reward in order and ignores a null array.
 */
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core.Depot;


namespace WELSANIA.Core
{
[System.Serializable]
public class Reward
{
	[SerializeField] private StorageType storage;
	[SerializeField] private string key;
	[SerializeField] private float value;
	[SerializeField] private UnityEvent m_MyEvent;

	public Reward(StorageType storage, string key, float value) {
		this.storage = storage;
		this.key = key;
		this.value = value;
	}

	public void Claim() 
	{
		m_MyEvent?.Invoke();
		if (storage == StorageType.Counter || storage == StorageType.Resources || storage == StorageType.Inventory)
		{
			Storage.Instance.assign(storage, key, value);
		}
	}

	public static void Claim(Reward[] rewards) {
		if (rewards == null) {
			return;
		}
		foreach(Reward reward in rewards) {
			reward.Claim();
		}
	}
}
}
