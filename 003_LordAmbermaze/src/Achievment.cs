/*
 * Turns serialized condition entries into Condition objects and runs each achievement's lifecycle
 * around them. Achievment.init returns early if the achievement's completion flag already passes.
 * Otherwise it stores the two callbacks, subscribes to counter events, and builds one flag
 * condition and one reward for each notification threshold. Each subscribed event runs onProgress,
 * which completes the achievement once every condition passes, or else reports any newly crossed
 * thresholds. Complete claims the completion reward, unsubscribes and reports the id, so a later
 * init on that flag returns early.
 */
using WELSANIA.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Core;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using LordAmbermaze.Dialogs;

[System.Serializable]
public class ConditionData {
	[SerializeField]
	protected string storage;
	[SerializeField]
	protected string key;
	[SerializeField]
	protected float value;
	[SerializeField]
    protected string comparator = "gte";


	public Condition GetCondition() {
		return new Condition(GetStorageType(), key, value, GetComparator());
	}

	public StorageType GetStorageType() {
		return StorageType.LocalOnly;
	}

	/// <summary>
	/// Maps the serialized text to a comparator. Any unrecognized string, such as "neq", falls back
	/// to gte, the same as the field's default.
	/// </summary>
	public comparators GetComparator() {
		switch (comparator) {
			case "eq":
				return comparators.eq;
			case "gt":
				return comparators.gt;
			case "lt":
				return comparators.lt;
			case "lte":
				return comparators.lte;
			case "gte":
				return comparators.gte;
			
			default:
				return comparators.gte;
		}
	}

}

[System.Serializable]
public class Achievment {
	public string id;
	public ConditionData[] condition;
	private Condition[] _conditions = null;	
	private OnAchievmentProgress callback_progress;
	private OnAchievmentCompleted callback_completed;
	public Condition watchValue;
	public int[] notifications;
	Condition[] notifications_conditions;
	Reward[] notifications_rewards;
	Condition completed;
	Reward reward;

	/// <summary>
	/// Built once on first read and then cached, so later edits to the condition array are not
	/// picked up.
	/// </summary>
	public Condition[] conditions {
		get {
			if (_conditions == null) {
				_conditions = condition.Select((ConditionData con) => con.GetCondition()).ToArray();
			}
			return _conditions;
		}
	}

	/// <summary>
	/// Reads 0 when watchValue is null, so check_progress then crosses only thresholds of 0 or
	/// below.
	/// </summary>
	private float cur_val {
		get {
			float res = 0;			
			if (watchValue != null) {
				res = watchValue.current_value;
			}
			return res;
		}
	}

	/// <summary>
	/// Subscribes onProgress to "counters:" plus the key of each condition whose storage type is
	/// Counters. Conditions with any other storage type get no subscription.
	/// </summary>
	public void start_listening() {
		StorageType[] allowedStorages = { StorageType.Counters };
		foreach(Condition con in conditions) {
            foreach(var storage in allowedStorages) {
				if(con.storage_type == storage)
				{
                    EventManager.StartListening("counters:" + con.key, onProgress);
                }
            }
		}
	}

	public void stop_listening() {
        StorageType[] allowedStorages = { StorageType.Counters };
        foreach (Condition con in conditions) {
            foreach (var storage in allowedStorages) {
                if (con.storage_type == storage) {
                    EventManager.StopListening("counters:" + con.key, onProgress);
                }
            }
        }
    }

	public void init(OnAchievmentProgress callback_progress, OnAchievmentCompleted callback_completed) {
		// The completion flag uses the same LocalOnly key as the reward claimed in Complete.
		completed = new Condition(StorageType.LocalOnly, "achivement"+id, 1, comparators.gte);
		if (completed.Test()) return;
		this.callback_progress = callback_progress;
		this.callback_completed = callback_completed;
		reward = new Reward(StorageType.LocalOnly, "achivement"+id,1);

		start_listening();
		if (notifications != null && notifications.Length > 0) {
			notifications_conditions = new Condition[notifications.Length];
			notifications_rewards = new Reward[notifications.Length];
		

			for (var i = 0; i < notifications.Length; i++) {
				var border = notifications[i];
				// Each threshold gets its own flag key. For example, id "fish" with border 10
				// gives "achivement_fish_not_10", so each threshold is tracked against its own
				// flag.
				notifications_conditions[i] = new Condition(StorageType.LocalOnly, "achivement_" + id + "_not_" + border, 1, comparators.gte);
				notifications_rewards[i] = new Reward(StorageType.LocalOnly, "achivement_" + id + "_not_" + border, 1);
			}
		}
	}

	public void onProgress() {
        if (Condition.Test(conditions)) {
            Complete();
            return;
        }
		if(notifications != null && notifications.Length > 0) {
			check_progress();
		}
    }
    public void check_progress() {
    
		for (var i = 0; i < notifications.Length; i++) {
			var border = notifications[i];
			var completed = notifications_conditions[i];
			// A threshold fires when the watched value has reached it and its flag does not yet
			// pass. For example, thresholds {10, 50} with a value of 12 report only 10.
			if (cur_val >= border && !completed.Test()) {
				notifications_rewards[i].Claim();
				callback_progress(id, border, (int)watchValue.current_value);
			}
		}
		
	}

	public void Complete() {
		reward.Claim();
		stop_listening();
		callback_completed(id);
    }
}


[System.Serializable]
public class Achievments {
	public Achievment[] achievments;
}
