/*
 * Stores named float counters; BaseStorage routes StorageType.Counters here. Adding to or
 * subtracting from an existing key clamps the result at 0. RestorePersistentCounters copies keys
 * prefixed LP:: or P:: from another instance, while LooseLevelProgress drops only the LP:: keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WELSANIA.Core.Depot
{
    [Serializable]
    public class Counters
    {
        public readonly Dictionary<string, float> _counters = new Dictionary<string, float>();

        public string toString()
        {
            // Each entry prints as [key, value], and the entries are joined with semicolons.
            return string.Join(";", _counters);
        }

        public void Add(string key, float value) {
            if (key == null)
            {
                return;
            }

            // Clamp(x, 0, x) acts as max(x, 0): 3 plus -5 stores 0. A new key takes the value as
            // given, so a first Add of -2 stores -2.
            if (_counters.TryGetValue(key, out float timeExisted))
            {
                var newValue = timeExisted + value;
                _counters[key] = Mathf.Clamp(newValue, 0, newValue);
            }
            else
            {
                _counters.Add(key, value);
            }
        }

        public void Subtract(string key, float value)
        {
            if (key == null)
            {
                return;
            }

            if (_counters.TryGetValue(key, out float timeExisted))
            {
                var newValue = timeExisted - value;
                _counters[key] = Mathf.Clamp(newValue, 0, newValue);
            }
            else
            {
                // A missing key starts from 0: subtracting 4 stores 0, and subtracting -4 stores
                // 4.
                _counters.Add(key, Mathf.Clamp(-value, 0, -value));
            }
        }

        public int GetAmount()
        {
            return _counters.Count;
        }

        /// <summary>
        /// A missing key reads as 0; a null key makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public float Get(string key)
        {
            _counters.TryGetValue(key, out float result);
            return result;
        }

        public void Set(string key, float value)
        {
            _counters[key] = value;
        }

        public bool IsSet(string key)
        {
            // A counter counts as set once it reaches 1.
            return Test(key, 1, comparators.gte);
        }

        public bool Test(string key, float value, comparators operand = comparators.eq)
        {
            float valueToCheck = Get(key);

            switch (operand)
            {
                case comparators.eq:
                    return Mathf.Approximately(valueToCheck, value);

                case comparators.gte:
                    return valueToCheck >= value;

                case comparators.gt:
                    return valueToCheck > value;

                case comparators.lt:
                    return valueToCheck < value;

                case comparators.lte:
                    return valueToCheck <= value;

                case comparators.NotEqual:
                    return !Mathf.Approximately(valueToCheck, value);
            }

            // Reached only by values outside the six named operators.
            return true;
        }

        public void RestorePersistentCounters(Counters counters)
        {
            var counterData = counters._counters;
            foreach (string s in counters._counters.Keys)
            {
                if (s.StartsWith("LP::") || s.StartsWith("P::"))
                {
                    // Overwrites the matching key; keys that are not carried over keep their
                    // current values.
                    Set(s, counterData[s]);
                }
            }
        }

        public void LooseLevelProgress()
        {
            // ToList snapshots the keys, because removing entries while enumerating the dictionary
            // throws.
            foreach (var counterKey in _counters.Keys.ToList())
            {
                if (counterKey.StartsWith("LP::"))
                {
                    _counters.Remove(counterKey);
                }
            }
        }
    }
}
