using System;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    /// <summary>
    /// Attacker of a projectile: it strikes once and is destroyed with it. By default it flies one
    /// cell toward the target and hits whoever stood there at launch.
    /// </summary>
    public class DestructionAttacker : MonoBehaviour, IAttacker
    {
        [SerializeField] private DamageType _damageType = DamageType.Projectile;
        [SerializeField] private float _damageAmount = 1f;

        private float _time = 0.3f;
        private Transform _moveTransform;
        private IBlocker _blocker;
        private IBattleManager _battleManager;
        private IPooledEffect _destroyEffect;
        private IDestructible _destructible;
        private Action _onAttackMoment;
        private DamageDetails _damageDetails;
        private bool _attacked;
        private bool _destroyed;

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _destroyEffect = GetComponent<IPooledEffect>();
            _destructible = moveTransform.GetComponent<IDestructible>();
            // A pooled projectile strikes and is destroyed again after each Init.
            _attacked = false;
            _destroyed = false;
            _moveTransform = moveTransform;
            _battleManager = battleManager;
            _blocker = battleManager.Blocker;
            _damageDetails = new DamageDetails(_damageAmount, Group.None, _damageType, null, null, transform);
        }

        /// <summary>
        /// Only the first strike counts; the collider may be null when the projectile hit a wall.
        /// </summary>
        public void Attack(IBattleCollider charCollider)
        {
            if (_attacked) return;
            _attacked = true;
            charCollider?.Hit(_damageDetails);
            _onAttackMoment?.Invoke();
            Destruction();
        }

        public void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            if (_attacked) return;
            _onAttackMoment = onAttackMoment;
            AttackProcess(attackDirection);
        }

        protected virtual void AttackProcess(Vector2 attackDirection)
        {
            _blocker.Block(Blocks.Attack);
            var opponentCollider = GetAttackedCollider(attackDirection);
            _moveTransform.DOMove(_moveTransform.position + (Vector3)attackDirection, _time / (float)Player.State.GameMaster.TimeScale)
                .OnComplete(() =>
                {
                    _blocker.Unblock(Blocks.Attack);
                    Attack(opponentCollider);
                });
        }

        protected IBattleCollider GetAttackedCollider(Vector2 attackDirection)
        {
            var pos = (Vector2)_moveTransform.position + attackDirection;
            return _battleManager.BattleGround.GetTileCharCollider(pos);
        }

        /// <summary>
        /// Runs once per Init: shows the destroy effect, destroys the projectile and hides it.
        /// </summary>
        public void Destruction()
        {
            if (_destroyed) return;
            _destroyed = true;
            _destroyEffect?.Execute();
            _destructible?.MakeDestroy();
            if (_moveTransform != null)
                _moveTransform.gameObject.SetActive(false);
        }
    }
}
