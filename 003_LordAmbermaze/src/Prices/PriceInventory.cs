/*
 * Serializable pairing of an item type and an amount; it builds a Price for that item on first
 * read and returns the cached one afterwards.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Player;
using System;
using UnityEngine;

namespace LordAmbermaze.Prices
{
    [Serializable]
    public class PriceInventory
    {
        [SerializeField]
        public ItemType _itemType;

        [SerializeField]
        private int _amount;

        private Price _price;

        public Price Price 
        {
            get
            {
                if (_price is null) Init();
                return _price;
            }
        }


        private void Init()
        {
            // The id is the enum's integer value in decimal, so a value of 3 gives "3".
            string itemId = ((int)_itemType).ToString();
            _price = new Price(WELSANIA.Core.StorageType.Item, itemId, _amount);
        }

    } 
}
