/*
 * Character-level counterpart of ActiveEffect keyed by CharEffectType: its value is the
 * CharEffectConfig amount plus a bonus from AddAmount, GetAmount is the overridable view of it,
 * and Id tells instances apart.
 */
using LordAmbermaze.Core;
using System;

namespace LordAmbermaze.Player.ActiveEffects
{
    public class CharActiveEffect
    {
        public Guid Id = Guid.NewGuid();

        protected float _additionalAmount;
        protected readonly CharEffectConfig _effectConfig;
        public float Amount => _effectConfig.Amount + _additionalAmount;
        public CharEffectType EffectType => _effectConfig.EffectType;
        public Action OnUse { get; protected set; }

        public CharActiveEffect(CharEffectConfig effectConfig, Action onUse = null)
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
        /// Adds b's full Amount into a's bonus and returns a itself, so the left operand is changed
        /// in place.
        /// </summary>
        public static CharActiveEffect operator +(CharActiveEffect a, CharActiveEffect b)
        {
            a.AddAmount(b.Amount);
            return a;
        }
    }
}
