/*
 * Stores one serializable comparison of a stored value against a threshold and passes it to the
 * Storage singleton, so each Test reads live data at call time; only Counter conditions can pass,
 * because Storage.Test returns false for every other type.
 */
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core.Depot;

namespace WELSANIA.Core {
[System.Serializable]
public class Condition {
	[SerializeField] private StorageType storageType;
	[SerializeField] private comparators comparator;
	[SerializeField] private string key;
	[SerializeField] private float value;

	public Condition(StorageType storageType, string key, float value, comparators comparator = comparators.gte) {
		this.storageType = storageType;
		this.key = key;
		this.value = value;
		this.comparator = comparator;
	}

	public float get_current_value() {
		if (storageType == StorageType.Counter) {
			return Storage.Instance.get(storageType, key);
		}
		return 0;
	}

	public bool Test() {
		return Storage.Instance.Test(storageType, key, value, comparator);
	}

	public static void subscribe(Condition[] conditions, UnityAction func) {
	}

	public static bool Test(Condition condition) {
		return condition.Test();
	}

	/// <summary>
	/// A null or empty array yields true, and the loop tests every condition without stopping
	/// early, so one false result fails the whole group.
	/// </summary>
	public static bool Test(Condition[] conditions, comparators comparator) {
		bool res = true;
		if (conditions == null) {
			return res;
		}
		foreach (var condition in conditions) {
			res &= condition.Test();
		}
		return res;
	}
}
}
