/*
 * Wraps one SkillConfig as a runtime skill. It exposes the config data, tracks ownership through
 * the saved SkillsState, and rebuilds the localized name and descriptions on construction, on
 * locale change and after upgrades. Buying spends the price, then Obtain records the skill and
 * hands it to the slot manager, which may place it into an empty slot. Slot membership drives the
 * passive effect: OnSetInSlot and OnUnsetFromSlot add and remove it in the shared
 * ActiveEffectsManager. Cooldown state lives in a Cooldown object that OnActivate and
 * AddUpgradeEffect feed.
 */
using System;
using WELSANIA.Core;
using WELSANIA.Menu;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.State;
using SmartFormat;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace LordAmbermaze.Player.Skills
{
    public class Skill
    {
        /// <summary>
        /// Both description setters raise this, so one SetDescription call can raise it twice, once
        /// for each text.
        /// </summary>
        public event Action OnDescriptionChange;
        /// <summary>
        /// Raised only for toggleable skills, each time the passive effect is added or removed.
        /// </summary>
        public event Action OnPassiveToggle;

        private string _description;
        private string _secondDescription;

        public string Description
        {
            get => _description;
            set
            {
                // Assigning an equal string does nothing, so listeners hear only about real text
                // changes.
                if (_description == value) return;
                _description = value;
                OnDescriptionChange?.Invoke();
            }
        }
        
        public string SecondDescription
        {
            get => _secondDescription;
            set
            {
                if (_secondDescription == value) return;
                _secondDescription = value;
                OnDescriptionChange?.Invoke();
            }
        }
        
        /// <summary>
        /// A plain field set by SetName. Unlike the descriptions, it raises no event when a locale
        /// change rewrites it.
        /// </summary>
        public string Name;
        public int Id => _skillConfig.Id;
        public SkillType SkillType => _skillConfig.SkillType;
        public SkillObtainType ObtainType => _skillConfig.SkillObtainType;
        public string RewardCounter => _skillConfig.RewardCounter;

        private readonly SkillConfig _skillConfig;
        public SkillUpgrades SkillUpgrades;
        public bool CouldUse => Cooldown.CouldUse;
        public bool Disabled => Cooldown.Disabled;
        public Price Price => _skillConfig.Price;
        public Sprite Sprite => _skillConfig.Sprite;
        /// <summary>
        /// Both state properties read through Storage on every access, so they follow whatever save
        /// data is currently loaded.
        /// </summary>
        private SkillsState _skillsState => Storage.Instance.DataS.SkillsState;
        private UpgradesState _upgradeState => Storage.Instance.DataS.SkillsState.UpgradesState;
        public event Action OnUpgrade;

        private ActiveEffectsManager _effectsManager;
        private ActiveEffect _passiveEffect;
        /// <summary>
        /// Ownership comes from the saved state, so this turns true as soon as Obtain records the
        /// skill.
        /// </summary>
        public bool IsUnlocked => _skillsState.HaveSkill(Id);
        public bool IsPassive => _skillConfig.IsPassive;
        public bool IsToggle => _skillConfig.IsToggleable;
        public Cooldown Cooldown;
        private bool _isUsed;

        public bool IsUsed
        {
            get => _isUsed;
            set => _isUsed = value;
        }

        /// <summary>
        /// Starts true before the skill is in any slot; only AddPassiveEffect and
        /// RemovePassiveEffect change it.
        /// </summary>
        public bool PassiveActivated = true;

        public Skill(SkillConfig skillConfig)
        {
            // Reads the player system's effects manager, so GameMaster.PlayerSystem must be set up
            // before any Skill is built.
            _effectsManager = GameMaster.PlayerSystem.ActiveEffectsManager;

            _skillConfig = skillConfig;
            Cooldown = new Cooldown(skillConfig.SkillCooldownConfig);
            if (skillConfig.PassiveEffect != null)
                _passiveEffect = new ActiveEffect(skillConfig.PassiveEffect);
            // SkillUpgrades is created before SetDescription runs, because building the
            // descriptions looks up the current upgrade through it.
            SkillUpgrades = new SkillUpgrades(this, skillConfig);

            // Each instance subscribes to the static locale event; the finalizer removes the
            // handler.
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
            SetDescription();
            SetName();
        }
        
        ~Skill()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }
        
        private void OnLanguageChanged(Locale locale)
        {
            SetName();
            SetDescription();
        }
        
        private void SetName() => 
            Name = KeyMultiLocalization.tr(_skillConfig.Name, "UI");
        
        internal void OnUpgradeMade() => SetDescription();
        
        /// <summary>
        /// Sets the second description first, then formats the main one. The format parameters come
        /// from the highest owned upgrade when MaxUpgrade returns more than zero and that upgrade
        /// exists; otherwise they come from the config. For example, MaxUpgrade 2 uses
        /// GetUpgrade(2).DescriptionParams. With no parameters the localized text is used as it is,
        /// and a formatting error here is not caught.
        /// </summary>
        private void SetDescription()
        {
            SetSecondDescription();
            var desc = KeyMultiLocalization.tr(_skillConfig.Description, "UI");   
            
            var maxUpgrade = _upgradeState.MaxUpgrade(Id);
            var upgrade = maxUpgrade > 0 ? SkillUpgrades.GetUpgrade(maxUpgrade) : null;
            var descParams = upgrade != null ? upgrade.DescriptionParams : _skillConfig.DescriptionParams;
            if (descParams != null && descParams.Length != 0)
            {
                var args = Utils.ConvertParams(descParams);
                var text = Smart.Format(desc, args);
                var finalText = MultiLocalization.ReplaceEmotinalTags(text);
                Description = finalText;
            }
            else
            {
                Description = desc;
            }
        }

        /// <summary>
        /// Chooses parameters the same way as SetDescription, but if converting or formatting
        /// throws, SecondDescription is set to an empty string.
        /// </summary>
        private void SetSecondDescription()
        {
            var desc = KeyMultiLocalization.tr(_skillConfig.SecondDescription, "UI"); 
            
            var maxUpgrade = _upgradeState.MaxUpgrade(Id);
            var upgrade = maxUpgrade > 0 ? SkillUpgrades.GetUpgrade(maxUpgrade) : null;
            var descParams = upgrade != null ? upgrade.DescriptionParams : _skillConfig.DescriptionParams;
            if (descParams != null && descParams.Length != 0)
            {
                try
                {
                    var args = Utils.ConvertParams(descParams);
                    var text = Smart.Format(desc, args);
                    var finalText = MultiLocalization.ReplaceEmotinalTags(text);
                    SecondDescription = finalText;
                }
                catch
                {
                    SecondDescription = "";
                }

            }
            else
            {
                SecondDescription = desc;
            }
        }

        /// <summary>
        /// A Bought skill can be purchased while it is not owned. A Conditional skill also needs
        /// its purchase condition to pass. Every other obtain type returns false.
        /// </summary>
        public bool IsAvailableToPurchase()
        {
            return _skillConfig.SkillObtainType switch
            {
                SkillObtainType.Bought => !IsUnlocked,
                SkillObtainType.Conditional => _skillConfig.PurchaseCondition.Test() && !IsUnlocked,
                _ => false
            };
        }

        /// <summary>
        /// Returns false with nothing spent when the price can't be paid. Otherwise it spends the
        /// price, claims a currency reward and runs Obtain; it does not itself check whether the
        /// skill is already owned.
        /// </summary>
        public bool Buy()
        {
            if (!Price.EnoughAmount())
                return false;

            Price.Spend();
            
            var reward = new Reward(StorageType.Currency, "P::bought_skill", 1);
            reward.Claim();
            
            Obtain();

            return true;
        }

        public bool IsUpgradeAvailable(int upgradeId)
        {
            return SkillUpgrades.IsAvailable(upgradeId);
        }
        
        public bool HaveUpgrade() => SkillUpgrades.HaveUpgrade();
        
        public SkillUpgrade GetAvailableUpgrade() => SkillUpgrades.GetAvailableUpgrade();
        
        public bool BuyUpgrade()
        {
            // Buys whatever upgrade SkillUpgrades reports as available next. Returns false when
            // there is none or when that upgrade's own Buy fails.
            var upgrade = SkillUpgrades.GetAvailableUpgrade();
            if (upgrade == null) return false;
            return upgrade.Buy();
        }

        public void AddUpgrade(int upgradeId)
        {
            // Grants an upgrade without payment, but only if that upgrade reports itself
            // available.
            var upgrade = SkillUpgrades.GetUpgrade(upgradeId);
            if (!upgrade.IsAvailable()) return;
            upgrade.Obtain();
        }

        public Sprite GetSkillSprite()
        {
            return Sprite;
        }

        /// <summary>
        /// Records ownership, claims the config's reward counter and broadcasts SkillBuy. It then
        /// lets the slot manager put the skill into the first empty slot of its type, if there is
        /// one.
        /// </summary>
        public void Obtain()
        {
            _skillsState.OnBought(Id);
            var reward = new Reward(StorageType.Currency, RewardCounter, 1);
            reward.Claim();
            EventManager.TriggerEvent(CommonEventList.SkillBuy);
            GameMaster.PlayerSystem.SkillSlotsManager.OnBySkill(this);
        }

        /// <summary>
        /// Equality and hash both use only the config Id, so two Skill objects with the same Id
        /// count as the same skill in sets and lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;
            
            return ((Skill)obj).Id == Id;
        }

        public void OnSetInSlot()
        {
            IsUsed = true;
            AddPassiveEffect();
        }

        internal void AddPassiveEffect()
        {
            // The flag is set even when the skill has no passive effect.
            PassiveActivated = true;
            if (_passiveEffect != null)
                _effectsManager.AddEffect(_passiveEffect);
            
            if (_skillConfig.IsToggleable)
                OnPassiveToggle?.Invoke();
        }


        public void OnUnsetFromSlot()
        {
            IsUsed = false;
            RemovePassiveEffect();
        }

        internal void RemovePassiveEffect()
        {
            PassiveActivated = false;
            if (_passiveEffect != null)
                _effectsManager.RemoveEffect(_passiveEffect);
            
            if (_skillConfig.IsToggleable)
                OnPassiveToggle?.Invoke();
        }

        /// <summary>
        /// Adopts the given effect when there is no passive yet; otherwise it merges the two with
        /// the ActiveEffect + operator. It then refreshes the registration.
        /// </summary>
        public void AddEffect(ActiveEffect activeEffect)
        {
            if (_passiveEffect == null)
                _passiveEffect = activeEffect;
            else
                _passiveEffect += activeEffect;
            RefreshEffect();
        }

        /// <summary>
        /// Runs remove, then add, on the current passive effect. PassiveActivated ends true, and
        /// toggleable skills raise OnPassiveToggle twice.
        /// </summary>
        private void RefreshEffect()
        {
            RemovePassiveEffect();
            AddPassiveEffect();
        }

        /// <summary>
        /// Here activation only feeds the cooldown; the skill's behaviour lives in its matching
        /// skill action.
        /// </summary>
        public void OnActivate()
        {
            Cooldown.OnUse();
        }

        /// <summary>
        /// Upgrade effects go to the cooldown, which applies them.
        /// </summary>
        public void AddUpgradeEffect(SkillUpgradeEffect skillUpgradeEffect)
        {
            Cooldown.Upgrade(skillUpgradeEffect);
        }
    }
}
