/*
 * Prices that spend from, or check balances in, the Storage singleton, plus helpers that derive
 * new prices. CreateSalePrice and Add return new Price objects and leave the original unchanged.
 */
using WELSANIA.Core;
using LordAmbermaze.Depot;
using System;
using UnityEngine;

namespace LordAmbermaze.Core
{
    [Serializable]
    public class Price : BasePrice
    {
        public Price(StorageType storage, string key, float value) : base(storage, key, value)
        {
        }

        /// <summary>
        /// Shorthand for a price charged from counters.
        /// </summary>
        public Price(string key, float value) : this(StorageType.Counters, key, value) { }
        /// <summary>
        /// Coins, stones and souls pay here; other storage types pay as the base price does, which
        /// throws for a type it cannot spend, here and in EnoughAmount.
        /// </summary>
        public override void Spend()
        {
            if (storage == StorageType.Souls)
            {
                Storage.Instance.Subtract(storage, key, value);
                return;
            }

            if (storage == StorageType.Coins || storage == StorageType.Souls || storage == StorageType.Stone)
            {
                Storage.Instance.Subtract(storage, key, value);
            }
            else
                base.Spend();
        }

        public override bool EnoughAmount()
        {
            if (storage == StorageType.Souls)
            {
                return Storage.Instance.EnoughAmount(storage, key, value);
            }
            // Coins and stone check the stored balance against the full value of the price.
            if (storage == StorageType.Coins || storage == StorageType.Stone)
            {
                return Storage.Instance.EnoughAmount(storage, key, value);
            }

            return base.EnoughAmount();
        }

        public Price CreateSalePrice(float salePercent)
        {
            // Rounds the discounted value up: value 10 at 25 percent gives 10 × 0.75 = 7.5, which
            // becomes 8.
            var v = Mathf.Ceil(value * (1f - salePercent / 100f));
            return new(storage, key, v);
        }

        public Price Add(float value)
        {
            // The argument is added to this price's value, so a negative argument lowers the
            // price.
            return new Price(storage, key, this.value + value);
        }
    }
}
