/*
 * Records the bought upgrade ids for each skill id, creating a skill's list on its first purchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LordAmbermaze.Player.State
{
    [Serializable]
    public class UpgradesState 
    {
        public Dictionary<int, List<int>> AvailableUpgrades = new Dictionary<int, List<int>>();

        public bool HaveUpgrade(int skillId, int upgradeId)
        {
            return AvailableUpgrades.TryGetValue(skillId, out var upgrades) && upgrades.Contains(upgradeId);
        }

        public void OnBought(int skillId, int upgradeId)
        {
            if (!AvailableUpgrades.TryGetValue(skillId, out var availableUpgrades))
            {
                availableUpgrades = new List<int>();
                AvailableUpgrades[skillId] = availableUpgrades;
            }
            // The id is appended without a duplicate check, so buying it twice stores it twice.
            availableUpgrades.Add(upgradeId);
        }
        public int MaxUpgrade(int skillId)
        {
            if (AvailableUpgrades.TryGetValue(skillId, out var availableUpgrades))
            {
                // Returns the highest upgrade id bought. A list exists only after a purchase, so
                // it is never empty here; a skill with no upgrades gets 0.
                return availableUpgrades.Max();
            }
            return 0;
        }
    }
}
