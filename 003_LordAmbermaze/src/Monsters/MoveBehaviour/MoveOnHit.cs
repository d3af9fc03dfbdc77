/*
 * Keeps a monster still until it is hit, then gives it one move directly away from the attacker.
 * The damage source's OnHit event sets the direction, and the TurnFinished event clears it through
 * OnMoveDone, so the move lasts one turn. SetDirection does not store a direction; it pushes the
 * battle collider when the tile checker allows the move.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;
using System.Collections.Generic;
using LordAmbermaze.BattleColliders;

namespace LordAmbermaze.Monsters.MoveBehaviour
{
    public class MoveOnHit : MonoBehaviour, IMoveBehaviour
    {
        private IHaveDamageEvent _damageEventHolder;
        private BattleCollider _battleCollider;
        protected ITileChecker _tileChecker;
        private Vector2 _moveDirection = Vector2.zero;
        
        public Vector2 GetMoveVector() => _moveDirection;

        public int GetMaxMoves()
        {
            return _moveDirection.IntLength();
        }

        /// <summary>
        /// SetDirection relies on the collider and tile checker found here, so it needs Start to
        /// have run.
        /// </summary>
        public void Start()
        {
            _battleCollider = transform.GetComponentInChildren<BattleCollider>();
            _tileChecker = transform.GetComponentInChildren<ITileChecker>();
        }

        public void Wait()
        {
        }

        public void OnMoveDone()
        {
            _moveDirection = Vector2.zero;
        }

        public void RecalcMoveDirection()
        {
        }

        public void SetDirection(Vector2 direction)
        {
            _tileChecker.UpdateChecker(direction);
            if (_tileChecker.CouldMove())
            {
                _battleCollider.Push(direction.ToInt2());
            }
        }

        public void Init(Transform moveTransform, IEnumerable<SlotType> obstacleSlots)
        {
            // Looks in the mover's children first, then on the mover itself.
            _damageEventHolder = moveTransform.GetComponentInChildren<IHaveDamageEvent>() ??
                                 moveTransform.GetComponent<IHaveDamageEvent>();
            _damageEventHolder.OnHit += OnHit;
            EventManager.StartListening(EventList.TurnFinished, OnMoveDone);
        }

        public void OnChangeState(bool active)
        {
        }

        /// <summary>
        /// Unsubscribes both handlers; the null check covers a component disabled before Init ran.
        /// </summary>
        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, OnMoveDone);
            if (_damageEventHolder != null)
            {
                _damageEventHolder.OnHit -= OnHit;
            }
        }

        /// <summary>
        /// Unit vector from the attacker towards this monster. Example: attacker at (2, 0) and
        /// monster at (0, 0) give (-2, 0) divided by 2, i.e. (-1, 0). Without an attacker the
        /// result is zero, so no move follows.
        /// </summary>
        private Vector2 GetVector(DamageDetails damageDetails)
        {
            if (damageDetails.AttackerTransform == null)
            {
                return Vector2.zero;
            }
            Vector3 position2 = damageDetails.AttackerTransform.position;
            Vector2 distance = transform.position - position2;
            return distance / distance.magnitude;
        }
        
        private void OnHit(DamageDetails damageDetails)
        {
            _moveDirection = GetVector(damageDetails);
        }
    }
}
