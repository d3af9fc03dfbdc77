using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.AI;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Base of the aggro modes: heads for the hero each step and attacks what blocks the way. Each
    /// step, in order: move, attack, connect, meet the obstacle (only before any move is spent this
    /// turn), or end the turn.
    /// </summary>
    public class CommonAgroBehaviour : MonoBehaviour, IBehaviour
    {
        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IAnimManager _animManager;
        protected AIManager _aIManager;
        protected Transform _characterTransform;
        protected Vector2 _moveDirection;
        protected IEnumerable<SlotType> _obstacleSlots;

        private int _maxMoves = 1;

        public Vector2 MoveVector => _moveDirection;
        public int MovesRemain { get; private set; }

        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _characterTransform = moveTransform;
            _characterEngine = characterEngine;
            _tileChecker = tileChecker;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _aIManager = GetComponentInParent<AIManager>();
            _obstacleSlots = tileChecker.GetObstacleSlots();
            RefreshMoveSteps();
        }

        public virtual void MakeMove()
        {
            if (MovesRemain < 1)
                return;

            _moveDirection = _aIManager.GetMoveDirectionToPlayer(_characterTransform.position, _obstacleSlots);
            var direction = MoveVector.Direction();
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

        public virtual void OnChangeState(bool active)
        {
        }

        protected virtual void Attack()
        {
            _characterEngine.PrepareAttack(null, true);
        }

        protected void Move()
        {
            _animManager?.Play(AnimTypes.move);
            _characterEngine.Move();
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
    }
}
