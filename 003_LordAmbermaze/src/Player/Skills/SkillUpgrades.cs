/*
 * Builds one SkillUpgrade per configured upgrade of a skill, in config order. It answers whether
 * any upgrade is still unbought, returns the first unbought one, or finds one by id. Buy by id
 * does nothing for an unknown id or an unaffordable price.
 */
using WELSANIA.Core;
using System.Linq;

namespace LordAmbermaze.Player.Skills
{
    public class SkillUpgrades
    {
        private Skill _skill;

        public SkillUpgrade[] _upgrades;

        private int upgradesDone;
        public int MaxUpgrade;

        public SkillUpgrades(Skill skill, SkillConfig skillConfig)
        {
            _skill = skill;

            _upgrades = new SkillUpgrade[skillConfig.Upgrades.Length];

            for (int i = 0; i < skillConfig.Upgrades.Length; i++)
            {
                SkillUpgradeConfig config = skillConfig.Upgrades[i];
                _upgrades[i] = new SkillUpgrade(skill, config);
            }
        }

        public bool HaveUpgrade()
        {
            return _upgrades.Any(upgrade => upgrade.IsAvailable());
        }

        public SkillUpgrade GetAvailableUpgrade()
        {
            // Returns null once every upgrade has been bought.
            return _upgrades.FirstOrDefault(upgrade => upgrade.IsAvailable());
        }

        public SkillUpgrade GetUpgrade(int upgradeId)
        {
            return _upgrades.FirstOrDefault(skillUpgrade => skillUpgrade.Id == upgradeId);
        }

        public void Buy(int upgradeId)
        {
            SkillUpgrade upgrade = GetUpgrade(upgradeId);
            if (upgrade == null)
            {
                return;
            }
            upgrade.Buy();
        }

        public bool IsAvailable(int upgradeId)
        {
            // The id must belong to one of the upgrades, since the lookup result is used without a
            // null check.
            return GetUpgrade(upgradeId).IsAvailable();
        }
    }
}
