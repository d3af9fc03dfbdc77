/*
 * Pickup holding one Item, shown by its sprite, that hands the item to any collider carrying an
 * IItemsAdapter. Through ItemAdapter the item reaches ItemsManager, which drops any item already
 * held back into the world via ItemCreator at this object's position, so walking onto an item
 * swaps it with the held one. Start hides the object if its id was used; otherwise, after 0.1 s,
 * it registers a hidden ConsumableAppear parent with DropsPositioner.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Consumables.Items.ItemsAdapters;
using LordAmbermaze.Consumables.Items.ItemsList;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
    public class ItemObject : ActiveObject
    {
        [SerializeField] 
        private ItemConfig _itemConfig;
        [SerializeField]
        private DropType _dropType;
        
        public Item Item { get; private set; }
        
        private SpriteRenderer _spriteRenderer;

        public void Awake()
        {
            _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            // With no config set, Item stays null until Init is called, as ItemCreator and
            // HealItem do.
            if (_itemConfig != null)
            {
                Item item = new Item(_itemConfig);
                Init(item);
            }
        }
        
        private IEnumerator Start()
        {
	        if (used_id()) {
                gameObject.SetActive(false);
            }
            else
            {
                yield return new WaitForSeconds(0.1f);

                ConsumableAppear consAppear = GetComponentInParent<ConsumableAppear>();
                if (!consAppear.Show)
                {
                    DropsPositioner.Instance.Add(transform.position, consAppear.gameObject);
                }
            }
        }

        public void Init(Item item)
        {
            Item = item;
            // Uses the renderer found in Awake. Unity runs Awake during Instantiate for an active
            // prefab, so ItemCreator's Init call comes after it.
            _spriteRenderer.sprite = item.Sprite;
        }

        protected override void Activate(Collider2D collider)
        {
            IItemsAdapter itemsAdapter = collider.GetComponent<IItemsAdapter>();
            if (itemsAdapter == null)
            {
                return;
            }
            
            Singleton<DropsManager>.Instance.OnDropTake(_dropType, transform.position.Normalized());
            
            save_id();
            itemsAdapter.TakeItem(Item, transform.position);
            SoundManager.PlaySound(SoundType.MenuChangeItems);
            gameObject.SetActive(false);
        }
    }
}
