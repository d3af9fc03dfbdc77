/*
 * Collider-side receiver that forwards taken items to the ItemsManager found through an
 * IItemsManagerWrapper among its parent's children, such as ItemsManagerWrapper.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items.ItemsAdapters
{
    public class ItemAdapter : MonoBehaviour, IItemsAdapter
    {
        private ItemsManager _itemsManager;
        
        private void Awake()
        {
            _itemsManager = transform.parent.GetComponentInChildren<IItemsManagerWrapper>().ItemsManager;
        }

        public void TakeItem(Item item, Vector2 pos)
        {
            _itemsManager.TakeItem(item, pos);
        }
    }
}
