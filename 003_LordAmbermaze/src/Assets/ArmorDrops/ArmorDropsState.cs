/*
 * Keeps a per-level pool of armor drops and draws from it by weight. Init fills the pool from
 * every armor config whose condition passes, giving each its per-level amount. ClaimArmor draws
 * one available entry, decrements its amount and remembers its id in a short queue, so the same
 * piece is not repeated too soon. When nothing is available, the pool is refilled once and the
 * draw is retried.
 */
using LordAmbermaze.Player.Armors;
using ArmorList = LordAmbermaze.Player.Armors.ArmorList;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Assets.ArmorDrops
{
    [System.Serializable]
    public class ArmorDropEl
    {
        public int Id;
        public int Amount;
        public int Weight;
    }

    [System.Serializable]
    public class ArmorDropsState
    {
        public int _biomId;
        public int _levelId;
        /// <summary>
        /// Sets how long the recent-id queue is. With 5, a drawn piece is excluded from the next
        /// five draws and becomes eligible again on the sixth.
        /// </summary>
        public int sameArmorDropDelay = 5;
        public List<ArmorDropEl> armorDrops = new List<ArmorDropEl>();
        public Queue<int> lastArmorQueue = new Queue<int>();

        public void Init(int biomId, int levelId)
        {
            _biomId = biomId;
            _levelId = levelId;
            // Only the pool is replaced. lastArmorQueue is kept, so recently drawn ids stay
            // blocked after a refill.
            armorDrops = new List<ArmorDropEl>();
            foreach (var armorConfig in Singleton<ArmorConfigs>.Instance._armorConfigs)
            {
                // Configs whose condition fails are left out of this level's pool entirely.
                if (Core.Condition.Test(armorConfig.condition))
                    armorDrops.Add(new ArmorDropEl()
                    {
                        Id = armorConfig.Id,
                        Amount = armorConfig.AmountPerLevel,
                        Weight = armorConfig.Weight,
                    });
            }
        }

        public ArmorList.ArmorConfig ClaimArmor(bool loopTry = false)
        {
            var selectedArmor = SelectRandomArmor();
            // If the retry after a refill also finds nothing, null is returned. This happens when
            // no config passes, all amounts are zero, or every passing id is still in the recent
            // queue.
            if (selectedArmor == null) // available = 0
            {
                if (loopTry)
                {
                    Debug.LogError("No available armor to claim");
                    return null;
                }

                Init(_biomId, _levelId);
                return ClaimArmor(true);
            }

            // Amount and recent queue are updated before the config is looked up, so the draw
            // counts even if no config matches the id.
            RecordSelectedArmor(selectedArmor);
            var _armors = Singleton<ArmorConfigs>.Instance;
            return _armors.GetConfig(selectedArmor.Id);
        }

        private ArmorDropEl SelectRandomArmor()
        {
            var availableArmorDrops = GetAvailableArmors();

            var sum = availableArmorDrops.Sum(a => a.Weight);
            // The upper bound is exclusive, so rndScore lies in 0..sum-1. With weights 3 and 2
            // (sum 5), scores 0–2 pick the first piece and 3–4 the second. With no available
            // pieces the loop never runs and null is returned.
            var rndScore = Random.Range(0, sum);

            var result = 0;
            foreach (var item in availableArmorDrops)
            {
                result += item.Weight;
                if (result > rndScore)
                {
                    return item;
                }
            }
            return null;
        }

        private IEnumerable<ArmorDropEl> GetAvailableArmors()
        {
            // An entry is available only with an amount above zero and an id not in the recent
            // queue. Entries with weight zero pass this filter but can never be picked by
            // SelectRandomArmor.
            return armorDrops.Where(armorDrop =>
                !lastArmorQueue.Contains(armorDrop.Id) && armorDrop.Amount > 0);
        }

        private void RecordSelectedArmor(ArmorDropEl selectedArmor)
        {
            selectedArmor.Amount--;
            lastArmorQueue.Enqueue(selectedArmor.Id);

            // The oldest id is dropped once the queue grows past sameArmorDropDelay, so at most
            // that many ids stay blocked.
            if (lastArmorQueue.Count > sameArmorDropDelay)
            {
                lastArmorQueue.Dequeue();
            }
        }

        internal bool HaveState(int biom, int level)
        {
            return _biomId == biom && _levelId == level;
        }
    }
}
