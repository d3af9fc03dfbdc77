/*
 * Tracks integer resource balances by name, with Gold, Crystal and GoldBar starting at 0. Any
 * other name must be registered with AddResType before Add or Subtract have an effect.
 */
using System;
using System.Collections.Generic;

namespace WELSANIA.Core.Depot
{
    [Serializable]
    public class Resources
    {
        public readonly Dictionary<string, int> resources = new Dictionary<string, int> {
            {ResType.Gold, 0},
            {ResType.Crystal, 0},
            {ResType.GoldBar, 0},
        };

        /// <summary>
        /// Unregistered names are ignored without error.
        /// </summary>
        public void Add(string resName, int value) {
            if (resources.TryGetValue(resName, out int curValue))
            {
                resources[resName] = curValue + value;
            }
        }

        public void Subtract(string resName, int value) {
            if (resources.TryGetValue(resName, out int curValue))
            {
                // The sign of value is dropped, so -5 and 5 both spend 5. A shortfall throws and
                // leaves the balance unchanged.
                int newValue = curValue - Math.Abs(value);
                if (newValue < 0)
                    throw new Exception($"Not enough amount ({curValue}) to spend ({value}) of resource - {resName}");

                resources[resName] = newValue;
            }
        }


        /// <summary>
        /// An unregistered name reports false, and Get reads it as 0.
        /// </summary>
        public bool EnoughAmount(string resName, int value) {
            if (resources.TryGetValue(resName, out int curValue)) {
                return curValue >= value;
            }
            return false;
        }

        public int Get(string resName) {
            resources.TryGetValue(resName, out int result);
            return result;
        }

        public void AddResType(string resName, int value = 0) {
            // Dictionary.Add throws if the name is already registered, the three defaults
            // included.
            resources.Add(resName, value);
        }

        internal void LooseLevelProgress()
        {
        }
    }
}
