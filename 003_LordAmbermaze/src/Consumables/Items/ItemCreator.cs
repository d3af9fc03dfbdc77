using WELSANIA.Core;
using LordAmbermaze.Consumables.Items.ItemsList;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
    /// <summary>
    /// Spawns dropped items from one prefab.
    /// </summary>
    public class ItemCreator : Singleton<ItemCreator>
    {
        [SerializeField] 
        private GameObject _itemPrefab;

        public void Create(Item item, Vector2 position)
        {
            // A prefab without ItemObject is spawned without an item set. Each copy gets an id of
            // its own, so a copy taken before does not hide the next one.
            var itemObject = Instantiate(_itemPrefab, position, Quaternion.identity).GetComponent<ItemObject>();
            itemObject?.force_registrate();
            itemObject?.Init(item);
        }
    }
}
