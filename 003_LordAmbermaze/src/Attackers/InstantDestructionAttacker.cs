/*
 * Replaces the attack step with an immediate one: it finds the collider in the attack direction
 * and passes it straight to Attack(IBattleCollider).
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class InstantDestructionAttacker : DestructionAttacker, IAttacker
    {
        protected override void AttackProcess(Vector2 attackDirection)
        {
            IBattleCollider charCollider = GetAttackedCollider(attackDirection);
            Attack(charCollider);
        }
    }
}
