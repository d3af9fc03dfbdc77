/*
 * Describes a debuff to apply: its type, its strength and its duration, with both numbers
 * defaulting to 1 when left out. Values are set only through the constructor.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Damage
{
    public struct DebuffDetails
    {
        public float Duration { get; private set; }
        public float Amount { get; private set; }
        public CharacterDebuffType DebuffType { get; private set; }

        public DebuffDetails(CharacterDebuffType debuffType, float amount = 1f, float duration = 1f)
        {
            DebuffType = debuffType;
            Amount = amount;
            Duration = duration;
        }
    }
}
