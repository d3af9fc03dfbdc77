/*
 * Pays out a chest's money through a fixed ring of drop offsets. Unlike the base CreateReward, it
 * does not skip ChestType.none and does not invoke the base UnityEvent.
 */
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class BigChestReward : ChestDropReward
    {
        /// <summary>
        /// These are the outer ring of a 4×4 grid of half-unit points around the chest: 12 offsets,
        /// with the inner (±0.5, ±0.5) points left out.
        /// </summary>
        private Vector2[] _dropDirections = new []
        {
            new Vector2(-1.5f, -1.5f),
            new Vector2(-1.5f, -0.5f),
            new Vector2(-1.5f, 0.5f),
            new Vector2(-1.5f, 1.5f),
            new Vector2(1.5f, -1.5f),
            new Vector2(1.5f, -0.5f),
            new Vector2(1.5f, 0.5f),
            new Vector2(1.5f, 1.5f),
            new Vector2(-0.5f, 1.5f),
            new Vector2(0.5f, 1.5f),
            new Vector2(-0.5f, -1.5f),
            new Vector2(0.5f, -1.5f)
        };

        public override void CreateReward()
        {
            int money = CostCalculator.GetCost(chestType);
            DropsManager.Instance.CreateDropsMoney(money, transform.position, _dropDirections);
        }
    }
}
