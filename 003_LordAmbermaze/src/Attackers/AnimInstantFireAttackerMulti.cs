/*
 * Multi-direction projectile attacker that plays its attack animation and fires in every inherited
 * direction without waiting for the animation. A projectile is created for each direction. If a
 * character occupies the adjacent tile and noInstantAttack is off, the projectile's
 * DestructionAttacker hits that character directly; otherwise the projectile moves normally.
 */
using System;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class AnimInstantFireAttackerMulti : AnimFireAttackerMulti
    {
        [SerializeField] private bool noInstantAttack;
        private IBattleManager _battleManager;

        public override void Init(IBattleManager battleManager, Transform moveTransform)
        {
            base.Init(battleManager, moveTransform);
            _battleManager = battleManager;
        }

        private IBattleCollider GetAttackedCollider(Vector2 attackDirection)
        {
            // Only the neighbouring tile counts: at (4,2), firing (0,1) checks (4,3).
            var attackPosition = (Vector2)_moveTransform.position + attackDirection;
            IBattleCollider attackedCollider = _battleManager.BattleGround.GetTileCharCollider(attackPosition);
            return attackedCollider;
        }

        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            //основная атака
            _animManager.Play(AnimTypes.attack);

            foreach (var fireVector in _fireVectors)
                AttackDirection(fireVector); //выстрелить в каждом направлении
        }

        protected override void AttackDirection(Vector2 fireVector)
        {
            var projectileGO = _projectileFactory.CreateProjectile(fireVector);
            IBattleCollider attackedCollider = GetAttackedCollider(fireVector);
            // The serialized noInstantAttack flag makes every shot travel, even at point-blank
            // range.
            if (attackedCollider == null || noInstantAttack)
            {
                var projectile = projectileGO.GetComponent<IProjectile>();
                projectile.MakeMove();
            }
            else
            {
                var projectileAttacker = projectileGO.GetComponentInChildren<DestructionAttacker>();
                projectileAttacker.Attack(attackedCollider);
            }
        }
    }
}
