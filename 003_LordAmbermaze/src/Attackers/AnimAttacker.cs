/*
 * Melee attack of a character. Init takes the animation manager from the mover and the blocker
 * from the battle manager, and builds one damage record against the Enemy group. A directional
 * Attack blocks attacks, looks up the collider on the next cell, faces the animation that way and
 * plays the attack. At the action moment it clears _isAttacking, hits, unblocks and calls back.
 * Attack with a collider hits at once, with no animation and no block.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    /// <summary>
    /// Melee attack on the cell in the attack direction. The target is taken before the animation,
    /// and the hit lands at the animation's attack moment.
    /// </summary>
    public class AnimAttacker : MonoBehaviour, IAttacker
    {
        [SerializeField] protected int _damageAmount = 1;
        [SerializeField] protected DamageType _damageType = DamageType.Common;

        protected IAnimManager _animManager;
        protected IBlocker _blocker;
        protected IBattleManager _battleManager;
        protected Transform _moveTransform;
        protected bool _isAttacking;
        protected DamageDetails _damageDetails;

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _moveTransform = moveTransform;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _battleManager = battleManager;
            _blocker = battleManager.Blocker;
            // The record is built once here, so a later change to _damageAmount or _damageType
            // does not reach the hit until Init runs again.
            _damageDetails = new DamageDetails(_damageAmount, Group.Enemy, _damageType, null, null, transform);
        }

        public void Attack(IBattleCollider charCollider)
        {
            DoDamage(charCollider);
        }

        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            _blocker.Block(Blocks.Attack);
            var opponentCollider = GetAttackedCollider(attackDirection);
            _animManager.SetDirection(attackDirection);
            _isAttacking = true;
            // Attacks stay blocked until AnimationManager runs this action, either from the clip
            // event or after its timer, and it runs the action only once.
            _animManager.Play(AnimTypes.attack, () =>
            {
                _isAttacking = false;
                DoDamage(opponentCollider);
                _blocker.Unblock(Blocks.Attack);
                onAttackMoment?.Invoke();
            });
        }

        protected IBattleCollider GetAttackedCollider(Vector2 attackDirection)
        {
            // From the mover at (3, 2), direction (1, 0) gives the cell (4, 2).
            var pos = (Vector2)_moveTransform.position + attackDirection;
            return _battleManager.BattleGround.GetTileCharCollider(pos);
        }

        protected void DoDamage(IBattleCollider attackedCollider)
        {
            // An empty cell gives a null collider, so the attack lands on nothing.
            attackedCollider?.Hit(_damageDetails);
        }
    }
}
