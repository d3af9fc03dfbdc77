/*
 * Conditions that compare a stored value against a threshold, checked first through the Storage
 * singleton and then through the base class. The static overloads fold one or many conditions into
 * a single pass or fail result.
 */
using WELSANIA.Core;
using LordAmbermaze.Depot;
using System;
using System.Linq;

namespace LordAmbermaze.Core
{
    [Serializable]
    public class Condition : BaseCondition
    {
        public Condition(StorageType storageType, string key, float value = 1, comparators comparator = comparators.GreateOrEqual) : base(storageType, key, value, comparator) { }

        /// <summary>
        /// Shorthand for a counters check that, with the default value and comparator, passes once
        /// the key reaches at least 1.
        /// </summary>
        public Condition(string key, float value = 1) : this(StorageType.Counters, key, value) { }

        public StorageType storage_type => storageType;
        public new string key => base.key;
        public float current_value => get_current_value();

        public override bool Test()
        {
            var v = LordAmbermaze.Depot.Storage.Instance.Test(storageType, key, value, comparator);

            // The base check runs only when the Storage test fails, so either source can satisfy
            // the condition.
            if (!v)
            {
                v = base.Test();
            }

            return v;
        }

        public static bool Test(Condition condition)
        {
            return condition.Test();
        }

        public static bool Test(Condition first, params Condition[] others)
        {
            return Test(others.Prepend(first).ToArray());
        }

        public static bool Test(Condition[] conditions)
        {
            // A null or empty list counts as met.
            if (conditions == null) return true;
            if (conditions.Length == 0) return true;

            if (!conditions.All(condition => condition.Test()))
                return BaseCondition.Test(conditions);

            return true;
        }
    }
}
