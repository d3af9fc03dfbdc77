/*
 * Runs one shop slot. Init takes a MarketItem and hides the slot when its unavailable conditions
 * hold, when its per-id purchase count is used up, or when no price applies; otherwise it spawns
 * the item visual, shows the price and subscribes to language and counter events. Activate, the
 * IInteractable entry point, checks purchase conditions and funds, then Buy spends the price and
 * claims rewards, and OnBought records the purchase and refreshes the price. GetPrice picks the
 * first matching condition price, using a built-in tier table for armor. The StoreSale effect
 * discounts it when MakeSale flagged the slot.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using LordAmbermaze.Detectors;
using LordAmbermaze.Interactions;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.State;
using LordAmbermaze.Prices;
using UnityEngine;
using IInteractable = LordAmbermaze.Interactions.IInteractable;

namespace LordAmbermaze.Market
{
	public class MarketItemContainer : UUID, IInteractable
	{
		private bool _haveQuantity => _quantity > 0;
		public InteractibleType InteractType => InteractibleType.poke;
		public Vector2 Pos => transform.position;
		/// <summary>
		/// Cleared by DeactivateItem; nothing here sets it back to true.
		/// </summary>
		public bool Available { get; private set; } = true;

		[SerializeField] private Transform _itemContainerTransform;
		
		private  Animator _anim;
		private Price _price;
		private Reward _reward;
		private Reward[] _rewards;
		
		private ObjectDescription _itemDescription;
		private Condition[] _purchaseConditions;
		
		/// <summary>
		/// Purchase limit taken from the MarketItem; zero or less means unlimited, because the
		/// per-id save checks run only when it is positive.
		/// </summary>
		private int _quantity;
		
		private IItemPrice itemPrice;
		private DescriptionProvider _descriptionProvider;
		private IDetector _detector;
		/// <summary>
		/// Resting position of the item visual, recorded after the prefab offset is applied; the
		/// hover tweens move between it and a third of a unit above it.
		/// </summary>
		private Vector3 initPos;
		[SerializeField] private GameObject _disableObBought;
		private bool _onSale;

		/// <summary>
		/// Needs an ObjectDescription child that carries an IDetector; the detector's enter and
		/// exit callbacks drive the hover lift.
		/// </summary>
		private void Awake()
		{
			_itemDescription = GetComponentInChildren<ObjectDescription>();
			_detector = _itemDescription.GetComponent<IDetector>();
			_detector.Init(OnEnter, OnExit);
			_anim = GetComponent<Animator>();
		}
		
		/// <summary>
		/// The flag is read by Init, Buy and UpdatePrice, so the first displayed price is
		/// discounted only if this runs before Init.
		/// </summary>
		internal void MakeSale()
		{
			_onSale = true;

		}

		private void OnEnter()
		{
			_itemContainerTransform.DOMove(initPos + Vector3.up/3, 0.3f);
		}
		
		private void OnExit()
		{
			_itemContainerTransform.DOMove(initPos, 0.3f);
		}

		/// <summary>
		/// Mirrors the counter subscription made in Init, using the same watchCounter key.
		/// </summary>
		private void OnDisable()
		{
			EventManager.StopListening($"counters:{_marketItem.ItemData.watchCounter}", UpdatePrice);
		}

		/// <summary>
		/// The language listener stays registered while the slot is disabled and is removed only on
		/// destroy.
		/// </summary>
		private void OnDestroy()
		{
			EventManager.StopListening("change_lang", Translate);
		}

		private MarketItem _marketItem;

		public void Init(MarketItem marketItem)
		{
			_marketItem = marketItem;
			
			_quantity = marketItem.Quantity;
			
			
			_descriptionProvider = marketItem.ItemData.DescriptionProvider;
	
			// Runs before any early return; Translate does nothing while the object is inactive.
			Translate();

			if (marketItem?.ItemData?.unavailableConditions != null)
			{
				if (marketItem?.ItemData?.unavailableConditions.Length > 0 && Condition.Test(marketItem.ItemData.unavailableConditions))
				{
					DeactivateItem(true);
					return;
				}
			}

            if (_quantity > 0)
			{
				// counter_max is set on the UUID base before used_id is asked, so the saved-id
				// check uses this item's quantity.
				counter_max = _quantity;
				if (used_id())
				{
					DeactivateItem(true);
					return;
				}
			}
			
			var item = marketItem.ItemData;
			_price = GetPrice(marketItem);
			
			if (_price == null)
			{
				DeactivateItem(true);
				return;
			}

			// A positive StoreSale value discounts the price only for slots flagged by MakeSale.
			var saleEffect = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.StoreSale);
			if (saleEffect > 0 && _onSale)
			{
				_price = _price.CreateSalePrice(saleEffect);
			}

			
			_reward = item.reward;
			_rewards = item.rewards;
			_purchaseConditions = item.PurchaseConditions;

			
			// The prefab spawns at the slot position under the container, and then the container
			// is shifted by the prefab asset's own position, so an offset authored in the prefab
			// moves the whole visual.
			Instantiate(item.AnimPrefab, transform.position, Quaternion.identity, _itemContainerTransform);
			_itemContainerTransform.position += item.AnimPrefab.transform.position;
			initPos = _itemContainerTransform.position;
			
			itemPrice = GetComponentInChildren<IItemPrice>();

			itemPrice.Init(_price);


			// Subscribed only after every early return has passed, so deactivated slots never
			// listen for language or counter changes.
			EventManager.StartListening("change_lang", Translate);
			
			if(!string.IsNullOrEmpty(marketItem.ItemData.watchCounter))
				EventManager.StartListening($"counters:{marketItem.ItemData.watchCounter}", UpdatePrice);
			
		}

		/// <summary>
		/// Re-checks only the unavailable conditions; unlike Init, it hides the description and
		/// bought object but leaves the slot itself active.
		/// </summary>
		internal void UpdateItem()
		{
			if (_marketItem?.ItemData?.unavailableConditions != null)
			{
				if (_marketItem?.ItemData?.unavailableConditions.Length > 0 && Condition.Test(_marketItem.ItemData.unavailableConditions))
				{
					DeactivateItem();
					return;
				}
			}

		}

		/// <summary>
		/// The price is recomputed instead of reusing _price, so the buyer pays the tier that
		/// currently matches; any exception here is caught by Activate and shown as a purchase
		/// error.
		/// </summary>
		private void Buy()
		{
			var price = GetPrice(_marketItem);
			var saleEffect = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.StoreSale);
			
			if (saleEffect > 0 && _onSale)
			{
				price = price.CreateSalePrice(saleEffect);
			}
			
			_price = price;
			
			price.Spend();
			_reward.Claim();
			Reward.Claim(_rewards);
			OnBought();
		}

		/// <summary>
		/// With a limit, the purchase is saved by id and the slot deactivates once used_id reports
		/// it spent; the price is refreshed in every case.
		/// </summary>
		private void OnBought()
		{
			if (_quantity > 0)
			{
				save_id();
				
				if (used_id())
				{
					DeactivateItem();
				}
			}
			
			UpdatePrice();
		}

		/// <summary>
		/// A partial deactivation hides the bought object and the description; a full one also
		/// disables the whole slot.
		/// </summary>
		private void DeactivateItem(bool full = false)
		{
			Available = false;
			
			_disableObBought.SetActive(false);
			_itemDescription.gameObject.SetActive(false);
			
			if (full)
			{
				gameObject.SetActive(false);
			}
		}


		/// <summary>
		/// Runs after a purchase and on the watched counter event; a null price means no tier
		/// matches any more, so the slot is deactivated.
		/// </summary>
		private void UpdatePrice()
		{
			var price = GetPrice(_marketItem);
			var saleEffect = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.StoreSale);
			if (price != null && saleEffect > 0 && _onSale)
			{
				price = price.CreateSalePrice(saleEffect);
			}
			_price = price;
			
			if (price == null)
			{
				DeactivateItem();
				return;
			}
				
			itemPrice.Init(price);
			
		}

		/// <summary>
		/// Armor uses the built-in tiers and other items use their own conditionPrices. With no
		/// table, the base Price is returned without additionalGoldPrice. Otherwise the first entry
		/// whose condition and conditions both pass wins, plus additionalGoldPrice when that is
		/// positive, and null comes back when none pass. Example: for armor with b0l2-done at 0,
		/// the first tier's lte test passes, giving 45 gold.
		/// </summary>
		private Price GetPrice(MarketItem marketItem)
		{
			var item = marketItem.ItemData;
			var addPrice = item.additionalGoldPrice;
			var prices = item.isArmor ? armorConditionPrices : item.conditionPrices;
			
			if(prices == null)				
				return item.Price;

			if (prices.Length == 0)
			{
				return item.Price;
			}
			

			foreach (var conditionPrice in prices)
			{
				if (conditionPrice.condition.Test() && Condition.Test(conditionPrice.conditions))
				{
					var price = conditionPrice.price;

					if (addPrice <= 0)
					{
						return price;
					}
					
					return price.Add(addPrice);
				} 
			}

			return null;
		}

		/// <summary>
		/// SetText receives the GetDescription method itself rather than a string.
		/// </summary>
		private void Translate()
		{
			if (gameObject.activeSelf)
			{
				_itemDescription.SetText(_descriptionProvider.GetDescription);
			}
		}

		private static readonly int Open = Animator.StringToHash("open");
		
		// 0level - 45
		// 1 level - 60
		// 2 level - 70
		private ConditionPrice[] armorConditionPrices =
		{
			new ConditionPrice(new Condition(StorageType.Settings, "", 0), new[]{new Condition(StorageType.Settings, $"b0l2-done", 0, comparators.lte)}, new Price(StorageType.Inventory, "gold", 45)),
			new ConditionPrice(new Condition(StorageType.Settings, "", 0), new[] {new Condition(StorageType.Settings, $"b0l2-done", 1), new Condition(StorageType.Settings, $"b1l1-done", 0, comparators.lte)}, new Price(StorageType.Inventory, "gold", 60)),
			new ConditionPrice(new Condition(StorageType.Settings, "", 0), new[] {new Condition(StorageType.Settings, $"b0l2-done", 1), new Condition(StorageType.Settings, $"b1l1-done", 1)}, new Price(StorageType.Inventory, "gold", 70))
		};

		/// <summary>
		/// Failed conditions and lack of funds both play the error trigger and sound; on success
		/// the coin sound plays before Buy, so a Buy that throws plays both sounds.
		/// </summary>
		public void Activate()
		{
			if (!Condition.Test(_purchaseConditions))
			{
				_anim.SetTrigger(AnimParamName.Error);
				SoundManager.PlaySound(SoundType.uiPurchaseError);
				return;
			}
			
			// Checks _price from the last Init or UpdatePrice, while Buy charges a freshly
			// computed price.
			if (_price.EnoughAmount())
			{
				SoundManager.PlaySound(SoundType.Coins);
                try {
					Buy();
                }
                catch
                {
                    _anim.SetTrigger(AnimParamName.Error);
                    SoundManager.PlaySound(SoundType.uiPurchaseError);
                }
			}
			else
			{
				_anim.SetTrigger(AnimParamName.Error);
				SoundManager.PlaySound(SoundType.uiPurchaseError);
			}
		}
	}
}
