/*
 * A projectile that moves one step in a given direction, hits the character collider on the target
 * tile, then destroys itself. Init must run first: it caches the pooled effect, the destructible
 * on the moved transform, the battle blocker and the damage details, and it resets the per-flight
 * flags. Attack with a direction blocks attacks, resolves the target, tweens the transform and, on
 * completion, unblocks and calls Attack with the collider. That overload deals damage, fires the
 * stored callback and runs Destruction, which _destroyed limits to once per Init.
 */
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
    public class ProjectileBombAttacker : MonoBehaviour, IAttacker
    {
        [SerializeField] private DamageType damageType = DamageType.Projectile;
       
        private float _time = 0.3f;
        private Transform _moveTransform;
        private IBlocker _blocker;
        private iTween.EaseType easeType = iTween.EaseType.linear;
        private IBattleManager _battleManager;
        private IPooledEffect destroyPooledEffect;
        private IDestructible destructible;
        private Action _onAttackMoment;
        private DamageDetails _damageDetails;
        private bool _destroyed;
        private IBattleCollider _attackedCollider;

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            destroyPooledEffect = GetComponent<IPooledEffect>();
            destructible = moveTransform.GetComponent<IDestructible>();
            _destroyed = false;
            _attackedCollider = null;
            _moveTransform = moveTransform;
            _battleManager = battleManager;
            _blocker = battleManager.Blocker;
            // Damage of 1 with no group, tagged with the serialized damage type and this transform
            // as its source.
            _damageDetails = new DamageDetails(1f, Group.None, damageType, null, null, transform, false);
        }

        public void Attack(IBattleCollider charCollider)
        {
            // Once a non-null collider has been taken, further attacks return at once; a null
            // collider leaves this guard open.
            if (_attackedCollider != null) return;
            _attackedCollider = charCollider;
            DoDamage(charCollider);
            Destruction();
        }

        public void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            if (_attackedCollider != null) return;
            _onAttackMoment = onAttackMoment;
            AttackProcess(attackDirection);

        }
        private void AttackProcess(Vector2 attackDirection)
        {
            _blocker.Block(Blocks.Attack);
            // The target is resolved before the move starts, so the hit goes to whatever stood one
            // step away at launch time.
            var opponentCollider = GetAttackedCollider(attackDirection);
          
            // The flight time shrinks as TimeScale grows: 0.3 seconds at TimeScale 2 gives a 0.15
            // second tween.
            _moveTransform.DOMove(_moveTransform.position + (Vector3)attackDirection, _time / (float)Player.State.GameMaster.TimeScale)
                .OnComplete((() =>
                {
                    // Unblocking happens before the hit so the Attack block is released even
                    // though Destruction then deactivates the object.
                    _blocker.Unblock(Blocks.Attack);
                    Attack(opponentCollider);
                }));
        }

        private IBattleCollider GetAttackedCollider(Vector2 attackDirection)
        {
            var pos = (Vector2)_moveTransform.position + attackDirection;
            return _battleManager.BattleGround.GetTileCharCollider(pos);
        }
        private void Destruction()
        {
            if (_destroyed) return;
            _destroyed = true;
            destroyPooledEffect?.Execute();            
            // The destructible comes from the moved transform in Init, and deactivating that
            // transform hides the projectile afterwards.
            destructible.MakeDestroy();
            _moveTransform.gameObject.SetActive(false);
        }

        private void DoDamage(IBattleCollider attackedCollider)
        {
            if (attackedCollider != null)
                attackedCollider.Hit(_damageDetails);
            // The callback fires even when no collider was on the tile.
            _onAttackMoment?.Invoke();
        }
    }
}
