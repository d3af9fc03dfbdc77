/*
 * Sets up a shop in the scene and may mark one of its items as on sale. On Start it first picks
 * the sale item, then initializes every item container with its MarketItem, then registers itself
 * with a child battle collider so that hits arrive in GetHit. The sale pick is remembered in a
 * counter keyed by this shop's ID, so the same item index is reused on later visits while it is
 * still in range. Only explosion damage has an effect, which is to raise the bomb monologue event.
 */
using System.Linq;
using WELSANIA.Core.Depot;
using WELSANIA.Core.UUID;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace LordAmbermaze.Market
{
    public class MarketManager : UUID, IDamageable
    {
        [SerializeField] 
        public MarketItem[] _items;
        [SerializeField]
        private UnityEvent _bombMonolog;

        public void GetHit(DamageDetails damage)
        {
            // Any other damage type is ignored, so the shop cannot be harmed.
            if (damage.DamageType == DamageType.Explosion ||
                damage.DamageType == DamageType.SelfExplosion)
            {
                _bombMonolog?.Invoke();
            }
        }
        
        private IBattleCollider _collider;
        void Start()
        {
            // Runs before the container loop, so MakeSale reaches a container before that
            // container's Init call.
            ChooseSaleItem();
            
            foreach (var item in _items)
            {
                item.MarketItemContainer.Init(item);   
            }

            _collider = GetComponentInChildren<IBattleCollider>();
            _collider.Init(this, null, Group.Enemy);
        }

        private void ChooseSaleItem()
        {
            // Any value above zero allows a sale; the value is not used for anything else.
            float chance = Player.State.GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.StoreSale);
            if (chance <= 0)
            {
                return;
            }
            string counterToSave = "merchantItem " + this.ID;
            MarketItem itemToSale = null;
            Counters counters = Depot.Storage.Instance.DataS.counters;
            if (used_id())
            {
                int indexItem = (int)counters.Get(counterToSave);
                // An index outside the array leaves itemToSale null, which falls through to a
                // fresh random pick.
                if (indexItem < _items.Length)
                {
                    itemToSale = _items[indexItem];
                } 
            }
            
            if (itemToSale == null)
            {
                // Only items whose container reports used_id() false can be chosen; if all of them
                // do, no sale is made and nothing is saved.
                MarketItem[] availableItems = _items.Where(item => !item.MarketItemContainer.used_id()).ToArray();
                if (availableItems.Length == 0)
                {
                    return;
                }

                // Unity's integer Random.Range excludes the upper bound. Example: three items with
                // item 1 used gives available [0, 2]; Range(0, 2) returns 0 or 1, and 1 selects
                // _items[2].
                int chosenIndex = Random.Range(0, availableItems.Count());
                itemToSale = availableItems[chosenIndex];

                // Stores the index in the full _items array rather than in the filtered list, so
                // the stored-index branch above can look it up directly.
                int itemIndex = System.Array.IndexOf(_items, itemToSale);
                counters.Set(counterToSave, itemIndex);
            }

            itemToSale.MarketItemContainer.MakeSale();
            save_id();
        }
        // Update is called once per frame
        void Update()
        {
        }
    }
}
