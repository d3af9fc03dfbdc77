/*
 * Wraps one armor config as a wearable item whose durability drops each time its active effect is
 * used. The constructor builds the effect and passes OnUse as its callback, so every trigger of
 * the effect costs one point. It picks the per-room effect variant when the config is once per
 * room. Maximum durability is the config value plus a bonus read from the effects manager, and
 * CheckMaxDurability and Repair read that bonus again. Callers register a break handler through
 * Init and a change listener through OnUseAction.
 */
using WELSANIA.Core.Depot;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.ActiveEffects;
using UnityEngine;
using System;

namespace LordAmbermaze.Player.Armors
{
    public class Armor
    {
        private readonly ArmorList.ArmorConfig _armorConfig;

        public System.Action<Armor> _onBreak;
        public Action OnUseAction;

        public int MaxDurability { get; private set; }
        public int Durability { get; private set; }

        public ArmorType ArmorType => _armorConfig.ArmorType;
        public int Id => _armorConfig.Id;
        public string Description => _armorConfig.GetFullDescription();
        public Sprite Sprite => _armorConfig.Sprite;
        public ActiveEffect Effect { get; private set; }

        public Armor(ArmorList.ArmorConfig armorConfig, int durability = 0)
        {
            _armorConfig = armorConfig;
            MaxDurability = GetMaxDurability(armorConfig.Durability);
            // A durability of 0, or one equal to the config's base value, means full. For example,
            // with base 3 and bonus 2, passing 3 or 0 gives 5, while passing 2 keeps 2.
            Durability = (durability == armorConfig.Durability || durability == 0) ? MaxDurability : durability;
            if (_armorConfig.EffectConfig.OncePerRoom)
            {
                Effect = new ActiveEffectPerRoom(_armorConfig.EffectConfig, OnUse);
            }
            else
            {
                Effect = new ActiveEffect(_armorConfig.EffectConfig, OnUse);
            }
        }

        private int GetMaxDurability(int durability)
        {
            float maxDurability = State.GameMaster.PlayerSystem.ActiveEffectsManager.CheckEffect(ActiveEffectType.MaxArtifactsDurability);
            // The bonus applies only when it is positive and the base is above 1, so single-use
            // armor stays at 1. For example, a bonus of 2.7 with base 3 gives (int)2.7 + 3 = 5.
            if (maxDurability > 0 && durability > 1)
            {
                return (int)maxDurability + durability;
            }
            return durability;
        }

        public void CheckMaxDurability()
        {
            int newMaxDurability = GetMaxDurability(_armorConfig.Durability);
            if (MaxDurability != newMaxDurability)
            {
                // Current durability shifts by the same amount as the maximum, so wear already
                // taken is kept; e.g. max 5 to 3 at durability 4 gives 2.
                Durability += (newMaxDurability - MaxDurability);
                MaxDurability = newMaxDurability;
            }
        }

        public void OnUse()
        {
            Durability--;
            // Listeners are notified before the break check, so they see the reduced value even on
            // the use that breaks the armor.
            OnUseAction?.Invoke();
            if (Mathf.Approximately(Durability, 0) || Durability < 0)
            {
                // ArmorCategory.TakeArmor sets this to its Remove method.
                _onBreak?.Invoke(this);
            }
        }

        public void ChangeMaxDurability()
        {
            CheckMaxDurability();
            OnUseAction?.Invoke();
        }

        public void Init(Action<Armor> onBreak)
        {
            _onBreak = onBreak;
        }

        public int CompareTo(Armor armor)
        {
            return ArmorType.CompareTo(armor.ArmorType);
        }

        public override string ToString()
        {
            return $"(Armor - {Id})";
        }

        public static implicit operator ArmorData(Armor armor)
        {
            return new ArmorData(armor.Id, armor.Durability);
        }

        public void Repair()
        {
            // Restores the current bonus-adjusted maximum but leaves MaxDurability itself as it
            // was.
            Durability = GetMaxDurability(_armorConfig.Durability);
            OnUseAction?.Invoke();
        }
    }
}
