/*
 * Keeps the inventory slots in step with stored item counts: Start initializes every slot,
 * subscribes UpdateUI to the ItemsChanged event and refreshes once, and each refresh reads every
 * slot's amount from Storage by its Id.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Inventory
{
    public class InventoryManager : MonoBehaviour
    {
        [SerializeField] private InventoryItem[] items;

        private void Start()
        {
            Init();
            EventManager.StartListening(CommonEventList.ItemsChanged, new UnityAction(UpdateUI));
            UpdateUI();
        }

        void Init()
        {
            foreach (var item in items)
            {
                item.Init();
            }
        }

        private void UpdateUI()
        {
            foreach (var item in items)
            {
                var amount = Storage.Instance.DataS.items.Get(item.Id);
                item.UpdateAmount( amount );

            }
        }


    }
}
