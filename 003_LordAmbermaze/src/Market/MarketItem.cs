/*
 * Data for items sold in a shop. MarketItemData is an asset holding rewards, a base price,
 * alternative prices tied to conditions, purchase and unavailability conditions, an animation
 * prefab and a description provider. MarketItem pairs that asset with the scene container that
 * shows it and a quantity; MarketManager hands each MarketItem to its container's Init.
 */
using UnityEngine;

namespace LordAmbermaze.Market
{
    [CreateAssetMenu(fileName = "MarketItem", menuName = "ScriptableObjects/MarketItem", order = 1)]
    public class MarketItemData : ScriptableObject
    {
        public bool isArmor;

        public string watchCounter;
        public int additionalGoldPrice;
        public Core.Reward reward;
        public Core.Reward[] rewards;
        public Core.Price Price;
        /// <summary>
        /// Each entry couples one condition, or a set of conditions, with the price used under
        /// them.
        /// </summary>
        public ConditionPrice[] conditionPrices;
        public GameObject AnimPrefab;
        public Core.Condition[] PurchaseConditions;
        public Core.Condition[] unavailableConditions;
        public DescriptionProvider DescriptionProvider;
    }
    
    [System.Serializable]
    public class ConditionPrice
    {
        public Core.Condition condition;    
        public Core.Condition[] conditions;
        public Core.Price price;
        public ConditionPrice(Core.Condition condition, Core.Condition[] conditions, Core.Price price)
        {
            this.condition = condition;
            this.conditions = conditions;
            this.price = price;
        }
    }

    [System.Serializable]
    public class MarketItem
    {
        public MarketItemData ItemData;
        public MarketItemContainer MarketItemContainer;
        /// <summary>
        /// New entries start with a quantity of one.
        /// </summary>
        public int Quantity = 1;
    }
}
