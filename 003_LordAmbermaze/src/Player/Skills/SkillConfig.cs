/*
 * Asset describing one skill: its identity, texts, upgrades, price, passive effect and cooldown
 * settings.
 */
using WELSANIA.Core;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Core;
using UnityEngine;
using SkillObtainType = LordAmbermaze.Core.SkillObtainType;
using ArmorList = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList;

namespace LordAmbermaze.Player.Skills
{
    [CreateAssetMenu(fileName = "SkillConfig", menuName = "ScriptableObjects/SkillConfig", order = 1)]
    public class SkillConfig : ScriptableObject
    {
        public int Id;
        public SkillObtainType SkillObtainType;
        public SkillType SkillType;
        public Sprite Sprite;
        public string Name;
        public string Description;
        public string SecondDescription;
        public string RewardCounter;
        public string[] DescriptionParams;
        public SkillUpgradeConfig[] Upgrades;
        private Condition _condition;
        public Condition Condition
        {
            get
            {
                // Built on first read and cached: it holds while the PlayerState value under
                // Skill:lock:{Id} is not 1. Changing Id after that first read does not update it.
                return _condition ?? (_condition = new Condition(StorageType.PlayerState, $"Skill:lock:{Id}", 1f,
                           comparators.not_equal));
            }
        }
        public Condition PurchaseCondition;
        public Price Price;
        public ArmorList.EffectConfig PassiveEffect;
        public SkillCooldownConfig SkillCooldownConfig;
        public bool IsPassive;
        public bool IsToggleable;
    }
}
