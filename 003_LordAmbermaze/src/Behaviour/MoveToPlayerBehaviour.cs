using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.AI;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Chases the hero along the path the AI manager finds. Each step, in order: move, attack,
    /// connect, meet the obstacle (only before any move is spent this turn), or end the turn.
    /// </summary>
    public class MoveToPlayerBehaviour : MonoBehaviour, IBehaviour
    {
        protected ITileChecker _tileChecker;
        protected IAnimManager _animManager;
        protected ICharacterEngine _characterEngine;
        protected AIManager _aIManager;
        protected Vector2 _moveDirection;
        protected Transform _moveTransform;
        protected IEnumerable<SlotType> _obstacleSlots;

        private int _maxMoves = 1;

        public Vector2 MoveVector => _moveDirection;
        /// <summary>
        /// The step handed to the tile checker: the unit step of MoveVector.
        /// </summary>
        public virtual Vector2 Direction => MoveVector.Direction();
        public int MovesRemain { get; private set; }

        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _tileChecker = tileChecker;
            _aIManager = GetComponentInParent<AIManager>();
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _characterEngine = characterEngine;
            _moveTransform = moveTransform;
            _obstacleSlots = tileChecker.GetObstacleSlots();
            RefreshMoveSteps();
        }

        public virtual void MakeMove()
        {
            if (MovesRemain < 1)
                return;

            // The direction is recalculated before the checker is updated, so the checks test the
            // tile the new way.
            RecalcMoveDirection();
            var direction = Direction;
            _animManager?.Turn(direction);
            _tileChecker.UpdateChecker(direction);

            if (_tileChecker.CouldMove())
                Move();
            else if (_tileChecker.CouldAttack())
                Attack();
            else if (_tileChecker.ShouldConnect())
                Connect();
            else if (HaveMaxMoves())
                MetObstacle();
            else
                _characterEngine.SpendMove(true);
        }

        protected virtual void RecalcMoveDirection()
        {
            _moveDirection = _aIManager.GetMoveDirectionToPlayer(_moveTransform.position, _obstacleSlots);
        }

        protected virtual void Move()
        {
            _animManager?.Play(AnimTypes.move);
            _characterEngine.Move();
        }

        protected virtual void Attack()
        {
            _characterEngine.PrepareAttack(null, true);
        }

        protected void Connect()
        {
            _characterEngine.TryConnect();
        }

        protected void MetObstacle()
        {
            _characterEngine.MetObstacle();
        }

        protected bool HaveMaxMoves()
        {
            return MovesRemain == _maxMoves;
        }

        public bool Wait()
        {
            return false;
        }

        public void OnMoveDone()
        {
        }

        public void SpendMove(bool all)
        {
            MovesRemain -= all ? MovesRemain : 1;
        }

        public void RefreshMoveSteps()
        {
            MovesRemain = _maxMoves;
        }

        public virtual void OnChangeState(bool active)
        {
        }
    }
}
