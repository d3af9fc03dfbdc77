/*
 * Holds the player's single active item and raises ActiveItemChange on every assignment, including
 * clearing to null.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
    public class ItemsManager : IItemsManager
    {
        private Item _curItem;
        public Item CurItem
        {
            get => _curItem;
            private set
            {
                _curItem = value;
                EventManager.TriggerEvent(EventList.ActiveItemChange);
            }
        }

        public void TakeItem(Item item, Vector2 position)
        {
            if (CurItem != null)
            {
                // Taking an item while holding one drops the held item as a new world object at
                // the same position.
                DropCurrentItem(position);
            }

            CurItem = item;
        }
        
        private void DropCurrentItem(Vector2 position)
        {
            Singleton<ItemCreator>.Instance.Create(CurItem, position);
        }

        public void UseItem(System.Action callback)
        {
            if (CurItem == null)
            {
                callback?.Invoke();
                return;
            }
            
            CurItem.Activate(callback);

            // Cleared after Activate returns. An effect that calls back at once, like HealEffect,
            // runs the callback while CurItem is still set.
            CurItem = null;
        }
    }
}
