/*
 * Builds an Item from its config in Awake and gives it to the sibling ItemObject.
 */
using UnityEngine;

namespace LordAmbermaze.Consumables.Items.ItemsList
{
    public class HealItem : MonoBehaviour
    {
        [SerializeField] 
        private ItemConfig _itemConfig;

        public void Awake()
        {
            var item = new Item(_itemConfig);
            GetComponent<ItemObject>().Init(item);
        }
    }
}
