/*
 * A bomb-style attacker that damages the colliders reported by the base class, optionally narrowed
 * to those on the player's next tile, then runs the pooled effect, the callback and the sound. Its
 * damage details are built without a source transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Attackers
{

    public class SpiderAttacker : BombAttacker
    {
        public bool attackOnlyPlayer = false;

        protected override void SetDamage(IBattleCollider battleCollider)
        {
            _damageDetails = new DamageDetails(_damageAmount, _attackGroup, _damageType, null, battleCollider, null, false);
        }
        
        protected virtual DamageDetails GetDamageDetails()
        {
            // Queries the AddAttack effect and adds the amount to the damage details only when it
            // is positive, otherwise the details are returned unchanged.
            var addHealth = _charEffectsManager.UseEffect(CharEffectType.AddAttack);
            return addHealth > 0 ? _damageDetails + addHealth : _damageDetails;
        }

        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            var attackedCollider = GetAttackedColliders();
            DoDamage(attackedCollider);
            PooledEffect?.Execute();
            onAttackMoment?.Invoke();    
            _sound?.Play();
        }
        protected override IEnumerable<IBattleCollider> GetAttackedColliders()
        {
            var attackedColliders = base.GetAttackedColliders();
            if (!attackOnlyPlayer)
                return attackedColliders;
            
            // With attackOnlyPlayer set, only colliders within 0.5 units of the player's next
            // position remain, so a collider at (2,0.3) passes when the player moves to (2,0); the
            // filter is lazy and runs when the result is enumerated.
            Vector2 playerPos = BattleManager.BattleGround.PlayerNextPos;
            return attackedColliders.Where(collider =>
                Vector2.Distance(collider.BattleTransform.position, playerPos) < 0.5f);
        }
    }
}
