/*
 * Serializable upgrade data: SkillUpgradeConfig holds the texts, price, reward and effect of one
 * upgrade, and its SkillUpgradeEffect holds the numbers that Cooldown.Upgrade applies to wait
 * turns, charges and mana cost.
 */
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;
using ArmorList = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList;

namespace LordAmbermaze.Player.Skills
{
    [System.Serializable]
    public class SkillUpgradeEffect
    {
        public int ReduceWaitTurns;
        public int AddCharges;
        public int ReduceManaCost;
        /// <summary>
        /// True when at least one change is positive; a zero or negative value alone does not
        /// count.
        /// </summary>
        public bool Valuable => ReduceWaitTurns > 0 || AddCharges > 0 || ReduceManaCost > 0;
    }
    
    [System.Serializable]
    public class SkillUpgradeConfig
    {
        public int Id;
        public PermanentEffectReward PermanentEffectReward;
        public string[] DescriptionParams;
        public string[] UpgradeDescriptionParams;
        public string UpgradeDescription;
        public string BeforeDescription;
        public string AfterDescription;
        
        public Price Price;
        public Reward Reward;
        
        public ArmorList.EffectConfig Effect;
        public SkillUpgradeEffect SkillUpgradeEffect;
    }
}
