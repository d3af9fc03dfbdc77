/*
 * A SpiderAttacker that, on each attack, also plays the attack animation on the mover's
 * AnimationManager.
 */
using System;
using UnityEngine;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;

namespace LordAmbermaze.Attackers
{
    public class CloudAttacker : SpiderAttacker
    {
        AnimationManager _anim;

        public override void Init(Battle.IBattleManager battleManager, Transform moveTransform)
        {
            base.Init(battleManager, moveTransform);
            // Init must run before Attack, or _anim is still null.
            _anim = moveTransform.GetComponentInChildren<AnimationManager>();
        }

        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            base.Attack(attackDirection, onAttackMoment);
            // Played after the base attack starts, with no completion callback.
            _anim.Play(AnimTypes.attack);
        }
    }
}
