/*
 * Holds one armor effect whose value is the config's base amount plus a bonus built up through
 * AddAmount. Amount reads that raw sum directly, while GetAmount is virtual so subclasses can
 * change what manager queries see.
 */
using System;
using LordAmbermaze.Core;
using EffectConfig = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig;

namespace LordAmbermaze.Player.ActiveEffects
{
    public class ActiveEffect
    {
        /// <summary>
        /// A new value per instance; ActiveEffectsManager.RemoveEffect matches on it rather than on
        /// reference.
        /// </summary>
        public Guid Id = Guid.NewGuid();
        protected float _additionalAmount;
        protected readonly EffectConfig _effectConfig;
        public float Amount => _effectConfig.Amount + _additionalAmount;
        public ActiveEffectType EffectType => _effectConfig.EffectType;
        public Action OnUse { get; protected set; }

        public ActiveEffect(EffectConfig effectConfig, Action onUse = null)
        {
            _effectConfig = effectConfig;
            OnUse = onUse;
        }

        public virtual float GetAmount()
        {
            return _effectConfig.Amount + _additionalAmount;
        }

        public void AddAmount(float additionalAmount)
        {
            _additionalAmount += additionalAmount;
        }

        /// <summary>
        /// Changes and returns the left operand: a's bonus grows by b's full Amount, so a base of 2
        /// plus b at 1.5 makes a report 3.5, and no new effect is created.
        /// </summary>
        public static ActiveEffect operator +(ActiveEffect a, ActiveEffect b)
        {
            a.AddAmount(b.Amount);
            return a;
        }
    }
}
