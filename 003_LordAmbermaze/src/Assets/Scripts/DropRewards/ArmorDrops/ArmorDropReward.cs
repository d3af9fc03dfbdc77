/*
 * Drop reward components that roll a counted chance and, on success, spawn one armor pickup
 * through ArmorDropsManager at their own position. The big variant also passes a fixed set of
 * offsets.
 */
using WELSANIA.Core;
using LordAmbermaze.Assets.ArmorDrops;
using LordAmbermaze.DropRewards;
using UnityEngine;

namespace LordAmbermaze.Assets.Scripts.DropRewards.ArmorDrops
{
    public class ArmorDropReward : MonoBehaviour, IDropReward
    {
        /// <summary>
        /// Counter name and percent are both passed to Utils.CustomRandomWithCounter, which decides
        /// each roll.
        /// </summary>
        [SerializeField] protected string randomCounterName;
        [SerializeField] protected int randomChancePercent;

        public virtual void CreateReward()
        {
            if (ShouldDrop())
                ArmorDropsManager.Instance.Create(transform.position);
        }

        protected bool ShouldDrop()
        {
            return Utils.CustomRandomWithCounter(randomChancePercent, randomCounterName);
        }
    }

    public class BigArmorDropReward : ArmorDropReward
    {
        /// <summary>
        /// Twelve offsets forming the outer ring of a 4×4 grid of unit cells centered on the
        /// source. They are used as the custom drop directions.
        /// </summary>
        Vector2[] _dropDirections = new Vector2[] {
            new Vector2(-1.5f, -1.5f), new Vector2(-1.5f, -0.5f), new Vector2(-1.5f, 0.5f), new Vector2(-1.5f, 1.5f),
            new Vector2(1.5f, -1.5f), new Vector2(1.5f, -0.5f), new Vector2(1.5f, 0.5f), new Vector2(1.5f, 1.5f),
            new Vector2(-0.5f, 1.5f), new Vector2(0.5f, 1.5f), new Vector2(-0.5f, -1.5f), new Vector2(0.5f, -1.5f)
        };

        public override void CreateReward()
        {
            if (ShouldDrop())
                ArmorDropsManager.Instance.Create(transform.position, _dropDirections);
        }
    }
}
