/*
 * Holds a serialized test of one BaseStorage value against a threshold and reports whether it
 * passes. Each instance hands its storage type, key, value and comparator to
 * BaseStorage.Instance.Test, and the static array overload ANDs a list of them, counting a null
 * list as passing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core.Depot;

namespace WELSANIA.Core
{
    [Serializable]
    public class BaseCondition
    {
        [SerializeField] protected StorageType storageType;
        [SerializeField] protected string key;

        [SerializeField] protected float value;
        [SerializeField] protected comparators comparator = comparators.gte;
        public BaseCondition(StorageType storageType, string key, float value = 1, comparators comparator = comparators.gte)
        {
            this.storageType = storageType;
            this.key = key;
            this.value = value;
            this.comparator = comparator;
        }

        public string get_key() { return key; }

        public StorageType get_storage_type() { return storageType; }

        /// <summary>
        /// Only Statistics values are read from storage; every other storage type reports 0 here,
        /// whatever it holds.
        /// </summary>
        public float get_current_value()
        {
            if (storageType == StorageType.Statistics)
            {
                return BaseStorage.Instance.get(storageType, key);
            }

            return 0.0f;
        }

        public virtual bool Test()
        {
            return BaseStorage.Instance.Test(storageType, key, value, comparator);
        }

        public static void subscribe(BaseCondition[] baseConditions, UnityAction func)
        {
        }

        public static bool Test(BaseCondition baseCondition)
        {
            return baseCondition.Test();
        }

        public static bool Test(BaseCondition[] baseConditions)
        {
            // Starts true, so a null or empty array passes. Using &= rather than && means every
            // condition is still evaluated after one fails; for example, false then true gives
            // false after two Test calls.
            bool sbyte_result = true;
            if (baseConditions == null)
            {
                return sbyte_result;
            }
            
            foreach (var baseCondition in baseConditions)
            {
                sbyte_result &= baseCondition.Test();
            }
            return sbyte_result;
        }
    }
}
