/*
 * Carries one hit's damage: the amount, the source group, the damage type, the groups it may
 * target, the attacker, and whether shields are skipped. Only Amount and IgnoreShield can change
 * after construction. Adding a float returns a copy with the amounts summed; for example, a
 * 5-damage hit plus 2 gives 7 with every other field carried over.
 */
using System;
using UnityEngine;
using LordAmbermaze.Core;

namespace LordAmbermaze.Damage
{
    public struct DamageDetails
    {
        public float Amount { get; private set; }
        public readonly Group Group { get; }
        public readonly DamageType DamageType { get; }
        public readonly Group[] TargetGroups { get; }
        public readonly IBattleCollider AttackerBattleCollider { get; }
        public readonly Transform AttackerTransform { get; }

        public bool IgnoreShield;

        public DamageDetails(float amount, Group group, DamageType damageType,
            Group[] targetGroups = null, IBattleCollider attackerBattleCollider = null, Transform attackerTransform = null,
            bool ignoreShield = false
            )
        {
            Amount = amount;
            Group = group;
            DamageType = damageType;
            AttackerBattleCollider = attackerBattleCollider;
            AttackerTransform = attackerTransform;
            // A null target list becomes an empty array, so readers can iterate TargetGroups
            // without a null check.
            TargetGroups = targetGroups ?? Array.Empty<Group>();
            IgnoreShield = ignoreShield;
        }

        public static DamageDetails operator +(DamageDetails a, float damage) =>
            new DamageDetails(a.Amount + damage, a.Group, a.DamageType, a.TargetGroups, a.AttackerBattleCollider, a.AttackerTransform, a.IgnoreShield);

        public void SetDamage(float amount)
        {
            Amount = amount;
        }
    }
}
