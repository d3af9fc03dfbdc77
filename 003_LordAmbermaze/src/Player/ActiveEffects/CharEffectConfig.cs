/*
 * Plain pair of a character effect type and its base amount, read by CharActiveEffect as the fixed
 * part of its total.
 */
using UnityEngine;

using LordAmbermaze.Core;

namespace LordAmbermaze.Player.ActiveEffects
{
    public class CharEffectConfig
    {
        public CharEffectType EffectType;
        public float Amount;

        public CharEffectConfig(CharEffectType effectType, float amount)
        {
            EffectType = effectType;
            Amount = amount;
        }
    }
}
