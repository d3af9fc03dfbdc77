/*
 * Describes a serialized reward and applies it on Claim. Statistics and Resources go through
 * BaseStorage.Assign, and Event storage fires the key as an EventManager event. The attached
 * UnityEvent is invoked afterwards for any storage type.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core.Depot;


namespace WELSANIA.Core
{
    [Serializable]
    public class BaseReward
    {
        [SerializeField]public StorageType storage;
        [SerializeField]public string key;
        [SerializeField]public float value;
        [SerializeField] public UnityEvent m_MyEvent;

        /// <summary>
        /// The key-only form uses Counters storage, which Claim neither assigns nor triggers, so
        /// only m_MyEvent runs for it.
        /// </summary>
        public BaseReward(string key, float value) : this(StorageType.Counters, key, value) { }

        public BaseReward(StorageType storage, string key, float value = 1)
        {
            this.storage = storage;
            this.key = key;
            this.value = value;
        }

        public virtual void Claim()
        {
            if (storage == StorageType.Statistics || storage == StorageType.Resources)
            {
                BaseStorage.Instance.Assign(storage, key, value);
            }

            else if (storage == StorageType.Event)
            {
                EventManager.TriggerEvent(key);
            }
            m_MyEvent?.Invoke();
        }

        public static void Claim(BaseReward[] baseRewards)
        {
            if (baseRewards == null)
            {
                return;
            }
            foreach (var baseReward in baseRewards)
            {
                baseReward.Claim();
            }
        }

        /// <summary>
        /// Returns the value only when both storage type and key match this reward, else 0, so
        /// summing it over a list of rewards totals one key.
        /// </summary>
        public float GetAmount(StorageType storage_, string key_)
        {
            if (this.storage != storage_ || this.key != key_)
            {
                return 0;
            }
            return this.value;
        }
    }
}
