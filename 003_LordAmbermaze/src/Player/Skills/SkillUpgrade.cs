/*
 * One purchasable upgrade of a skill, backed by its config and by the shared upgrades state in
 * storage. Construction builds an optional active effect. If the state already records this
 * upgrade as bought, it reapplies the upgrade's effects to the skill at once. Buy checks and
 * spends the price, then Obtain records the purchase and claims the config's reward and
 * permanent-effect reward. It also raises the upgrade event, applies the effects and notifies the
 * skill.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class SkillUpgrade
    {
        private Skill _skill;
        private SkillUpgradeConfig _config;
        private UpgradesState _upgradeState => Depot.Storage.Instance.DataS.SkillsState.UpgradesState;
        private ActiveEffect _activeEffect;

        public string UpgradeDescription => _config.UpgradeDescription;
        public string[] UpgradeDescriptionParams => _config.UpgradeDescriptionParams;
        public string[] DescriptionParams => _config.DescriptionParams;
        public Price Price => _config.Price;
        private Reward Reward => _config.Reward;
        private PermanentEffectReward PermanentEffectReward => _config.PermanentEffectReward;

        public int Id => _config.Id;

        public SkillUpgrade(Skill skill, SkillUpgradeConfig config)
        {
            _skill = skill;
            _config = config;

            if (_config.Effect != null)
            {
                _activeEffect = new ActiveEffect(_config.Effect, null);
            }

            Load();
        }

        private void Load()
        {
            if (!IsAvailable())
            {
                AddEffect();
            }
        }

        public bool IsAvailable()
        {
            // Available means not yet bought for this skill id and upgrade id. A saved purchase
            // therefore makes Load reapply the effects.
            return !_upgradeState.HaveUpgrade(_skill.Id, _config.Id);
        }

        public bool Buy()
        {
            if (!Price.EnoughAmount())
            {
                return false;
            }

            Price.Spend();
            // Obtain can also be called directly, which grants the upgrade without payment.
            Obtain();
            return true;
        }

        public void Obtain()
        {
            _upgradeState.OnBought(_skill.Id, this.Id);
            Reward.Claim();
            WELSANIA.Core.EventManager.TriggerEvent(EventList.SkillUpgrade);
            PermanentEffectReward.Claim();
            AddEffect();
            _skill.OnUpgradeMade();
        }

        private void AddEffect()
        {
            if (_activeEffect != null)
            {
                _skill.AddEffect(_activeEffect);
            }

            if (_config.SkillUpgradeEffect.Valuable)
            {
                _skill.AddUpgradeEffect(_config.SkillUpgradeEffect);
            }
        }
    }
}
