/*
 * A bomb attacker that also drives the other IAttacker components among its children: Init sets
 * them up with the same manager and transform after itself, and Attack fires its own attack and
 * then each of theirs with the same direction and callback, so the callback can run several times.
 */
using System;
using System.Linq;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
   
    public class ToxicCactusAttacker : BombAttacker
    {
        private IAttacker[] _additionalAttackers;

        public override void Init(IBattleManager battleManager, Transform moveTransform)
        {
            base.Init(battleManager, moveTransform);
            // GetComponentsInChildren also returns this component, so it is excluded to keep Init
            // and Attack from recursing into itself.
            _additionalAttackers = GetComponentsInChildren<IAttacker>().Where(t => !ReferenceEquals(t, this)).ToArray();
            foreach (var attacker in _additionalAttackers)
            {
                attacker.Init(battleManager, moveTransform);
            }
        }

        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            base.Attack(attackDirection, onAttackMoment);
            foreach (var attacker in _additionalAttackers)
            {
                attacker.Attack(attackDirection, onAttackMoment);
            }
        }
    }
}
