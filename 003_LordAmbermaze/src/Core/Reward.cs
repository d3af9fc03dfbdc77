using WELSANIA.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.State;
using System;

namespace LordAmbermaze.Core
{
    [Serializable]
    public class Reward : BaseReward
    {
        public Reward(StorageType storage, string key, float value = 1) : base(storage, key, value) { }

        public Reward(string key, float value = 1) : this(StorageType.Counters, key, value) { }

        /// <summary>
        /// Coins, stones, souls and counters go to Assign. Events fire by key. For skills, upgrades and
        /// armour the key must parse as an integer, or int.Parse throws. Other types grant nothing,
        /// but the callback still fires.
        /// </summary>
        public override void Claim()
        {
            if (storage == StorageType.Coins || storage == StorageType.Stone || storage == StorageType.Counters)
            {
                Storage.Instance.Assign(storage, key, value);
            }
            else if (storage == StorageType.Event)
            {
                EventManager.TriggerEvent(key);
            }


            if (storage == StorageType.Souls)
            {
                Storage.Instance.Assign(storage, key, value);


            }

            if (storage == StorageType.Skill)
            {
                GameMaster.PlayerSystem.SkillsManager.AddSkill(int.Parse(key));
            }

            if (storage == StorageType.SkillUpgrade)
            {
                GameMaster.PlayerSystem.SkillsManager.AddUpgrade(int.Parse(key), (int)value);
            }

            if (storage == StorageType.Armor)
            {
                GameMaster.PlayerSystem.ArmorManager.TakeArmor(int.Parse(key));
            }

            m_MyEvent?.Invoke();
        }

        /// <summary>
        /// Mutates in place, so repeated calls compound: 10 × 2 × 2 = 40.
        /// </summary>
        internal void AddMultiplier(float multiplier)
        {
            value *= multiplier;
        }

        /// <summary>
        /// A null array claims nothing. Rewards are claimed in order, and an exception stops the
        /// remaining ones.
        /// </summary>
        public static void Claim(Reward[] rewards)
        {
            if (rewards == null) return;
            foreach (var item in rewards)
            {
                item.Claim();
            }
        }
    }
}
