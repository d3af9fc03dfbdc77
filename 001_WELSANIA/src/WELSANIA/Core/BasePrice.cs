using System;
using UnityEngine.Events;
using WELSANIA.Core.Depot;

namespace WELSANIA.Core
{
    /// <summary>
    /// A cost deducted from BaseStorage. Only Statistics, Inventory, Resources and Item can be
    /// spent; any other type throws.
    /// </summary>
    [Serializable]
    public class BasePrice
    {
        [UnityEngine.SerializeField] protected StorageType storage;
        [UnityEngine.SerializeField] protected string key;
        [UnityEngine.SerializeField] protected float value;

        public BasePrice(StorageType storage, string key, float value)
        {
            this.storage = storage;
            this.key = key;
            this.value = value;
        }

        public virtual void Spend()
        {
            if (storage == StorageType.Statistics || storage == StorageType.Inventory ||
                storage == StorageType.Resources || storage == StorageType.Item)
            {
                BaseStorage.Instance.Subtract(storage, key, value);
            }
            else
            {
                throw new Exception("Wrong price storage type");
            }
        }

        /// <summary>
        /// A null array spends nothing. Prices are spent in order, and nothing is checked for
        /// affordability first. An exception midway leaves the earlier prices already spent.
        /// </summary>
        public static void Spend(BasePrice[] prices)
        {
            if (prices == null)
            {
                return;
            }

            foreach (var baseReward in prices)
            {
                baseReward.Spend();
            }
        }

        /// <summary>
        /// Statistics can be spent but not checked here; only Inventory, Resources and Item pass,
        /// and every other type throws.
        /// </summary>
        public virtual bool EnoughAmount()
        {
            if (storage == StorageType.Inventory || storage == StorageType.Resources || storage == StorageType.Item)
            {
                return BaseStorage.Instance.EnoughAmount(storage, key, value);
            }

            throw new Exception("Wrong price storage type");
        }

        public float GetAmount()
        {
            return value;
        }

        public string GetKey()
        {
            return key;
        }
    }
}
