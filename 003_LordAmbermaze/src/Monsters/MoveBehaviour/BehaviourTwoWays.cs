using System.Collections.Generic;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters.MoveBehaviour
{
    /// <summary>
    /// Walks one way and turns back whenever it has to wait, so it paces between two obstacles.
    /// </summary>
    public class BehaviourTwoWays : MonoBehaviour, IMoveBehaviour
    {
        [SerializeField] private EMoveDirection _direction;
        [SerializeField, Range(1, 5)] private int _moveLength = 1;

        private IAnimManager _animManager;
        private Vector2 _moveDirection;

        private Vector2 MoveDirection
        {
            get => _moveDirection;
            set
            {
                _moveDirection = value;
                _animManager?.SetDirection(_moveDirection);
            }
        }

        /// <summary>
        /// The serialized direction is taken here, so a spawner may turn the walker before Init.
        /// </summary>
        private void Awake()
        {
            _moveDirection = Utils.DirectionToVector(_direction);
        }

        public Vector2 GetMoveVector()
        {
            return _moveDirection * _moveLength;
        }

        public int GetMaxMoves()
        {
            return _moveDirection.IntLength() * _moveLength;
        }

        /// <summary>
        /// Turns back.
        /// </summary>
        public virtual void Wait()
        {
            FlipMoveVector();
        }

        public void OnMoveDone()
        {
        }

        public void SetDirection(Vector2 direction)
        {
            MoveDirection = direction;
        }

        /// <summary>
        /// Mirrors the direction left to right.
        /// </summary>
        public void Reflect()
        {
            MoveDirection = new Vector2(-MoveDirection.x, MoveDirection.y);
        }

        public void FlipMoveVector()
        {
            MoveDirection = -MoveDirection;
        }

        public void RecalcMoveDirection()
        {
        }

        public void Init(Transform moveTransform, IEnumerable<SlotType> obstacleSlots)
        {
            _animManager = GetComponentInChildren<IAnimManager>();
            MoveDirection = _moveDirection;
        }

        public void OnChangeState(bool active)
        {
        }
    }
}
