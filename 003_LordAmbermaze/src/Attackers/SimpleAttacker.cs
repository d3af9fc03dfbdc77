/*
 * Instant melee attack. Init builds one damage record against the Enemy group, with the mover's
 * collider and transform as its source. A directional attack finds the character collider on the
 * cell next to the mover, hits it, and runs the callback at once.
 */
using System;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    /// <summary>
    /// Hits the character on the cell at the attack direction from the mover, with no animation.
    /// </summary>
    public class SimpleAttacker : MonoBehaviour, IAttacker
    {
        [SerializeField] protected int _damageAmount = 1;
        [SerializeField] protected DamageType _damageType = DamageType.Common;

        protected Transform _moveTransform;
        protected IBattleManager _battleManager;
        protected DamageDetails _damageDetails;

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _battleManager = battleManager;
            _moveTransform = moveTransform;
            _damageDetails = new DamageDetails(_damageAmount, Group.Enemy, _damageType, null,
                moveTransform.GetComponentInChildren<IBattleCollider>(), moveTransform);
        }

        public void Attack(IBattleCollider charCollider)
        {
            charCollider?.Hit(_damageDetails);
        }

        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            var pos = (Vector2)_moveTransform.position + attackDirection;
            // An empty cell gives a null collider, so nothing is hit, but the callback below still
            // runs.
            Attack(_battleManager.BattleGround.GetTileCharCollider(pos));
            onAttackMoment?.Invoke();
        }
    }
}
