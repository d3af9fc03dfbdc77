/*
 * Manages exactly two StatuePrice slots, created once by Init. UpdatePrices fills them from the
 * given array: with one price and active set, slot 0 is shown and slot 1 hidden, and with active
 * false both are hidden. Init must run before UpdatePrices, which indexes both slots.
 */
using System.Collections.Generic;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze
{
    public class StatuePrices : MonoBehaviour
    {
        [SerializeField]
        private GameObject statuePricePrefab;

        private List<StatuePrice> statuePrices = new();

        internal void Init()
        {
            CreatePrices();
        }

        internal void CreatePrices()
        {
            for (int i = 0; i < 2; i++)
            {
                var statuePrice = Instantiate(statuePricePrefab, transform).GetComponent<StatuePrice>();
                statuePrices.Add(statuePrice);
            }
        }

        internal void UpdatePrices(Price[] prices, bool active)
        {
            for (int i = 0; i < 2; i++)
            {
                var prefab = statuePrices[i];
                var price = (i < prices.Length && active) ? prices[i] : null;
                prefab.gameObject.SetActive(price is not null);
                if (price is not null)
                {
                    prefab.UpdatePrice(price);
                }
            }
        }

        internal void HighlightNotEnoughPrice()
        {
            // Forwards to every slot; each slot flashes only if its own price is set and
            // unaffordable.
            foreach (var statuePrice in statuePrices)
            {
                statuePrice.HighlightNotEnoughPrice();
            }
        }
    }
}
