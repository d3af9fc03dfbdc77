/*
 * Runtime wrapper around an ItemConfig asset. It exposes the config's id, finite flag and sprite,
 * and on construction fetches the ItemEffect component from the config's Effect object; Activate
 * passes the callback to that effect.
 */
using System;
using LordAmbermaze.Consumables.Items.ItemsList;
using LordAmbermaze.Consumables.Items.Effects;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
    public class Item
    {
        public int Id => _itemConfig.Id;
        public bool Finite => _itemConfig.Finite;
        public Sprite Sprite => _itemConfig.Sprite;

        private readonly ItemConfig _itemConfig;
        private readonly ItemEffect _effect;

        public Item(ItemConfig itemConfig)
        {
            _itemConfig = itemConfig;
            _effect = _itemConfig.Effect.GetComponent<ItemEffect>();
        }

        public void Activate(Action callback)
        {
            _effect?.Activate(callback);
        }
    }
}
