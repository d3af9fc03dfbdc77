using System;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Walks the way its IMoveBehaviour points and attacks what blocks the way. Each step, in
    /// order: move, attack, connect, meet the obstacle (only before any move is spent this turn),
    /// or end the turn.
    /// </summary>
    public class MoveAttackBehaviour : MonoBehaviour, IBehaviour
    {
        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        protected IAnimManager _animManager;
        protected Transform _characterTransform;
        protected bool _active;

        private int _maxMoves = 1;

        public Vector2 MoveVector => _moveBehaviour.GetMoveVector();
        public int MovesRemain { get; private set; }

        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _characterTransform = moveTransform;
            _characterEngine = characterEngine;
            _tileChecker = tileChecker;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _moveBehaviour = GetComponent<IMoveBehaviour>() ?? moveTransform.GetComponentInChildren<IMoveBehaviour>();
            _moveBehaviour.Init(moveTransform, tileChecker.GetObstacleSlots());
            RefreshMoveSteps();
        }

        public virtual void MakeMove()
        {
            if (MovesRemain < 1)
                return;

            _moveBehaviour.RecalcMoveDirection();
            var direction = MoveVector.Direction();
            _animManager?.Turn(direction);
            _tileChecker.UpdateChecker(direction);

            if (_tileChecker.CouldMove())
                Move();
            else if (CouldAttack())
                Attack();
            else if (_tileChecker.ShouldConnect())
                Connect();
            else if (HaveMaxMoves())
                MetObstacle();
            else
                _characterEngine.SpendMove(true);
        }

        /// <summary>
        /// Called when the monster cannot act this turn: the move pattern may turn, and the checker
        /// is pointed the new way. Returns true only if the wait produced a move.
        /// </summary>
        public virtual bool Wait()
        {
            _moveBehaviour.Wait();
            var direction = MoveVector.Direction();
            _animManager?.Turn(direction);
            _tileChecker.UpdateChecker(direction);
            return false;
        }

        public virtual void OnMoveDone()
        {
            _moveBehaviour.OnMoveDone();
        }

        /// <summary>
        /// With all set, MovesRemain drops straight to zero; otherwise by one.
        /// </summary>
        public void SpendMove(bool all)
        {
            MovesRemain -= all ? MovesRemain : 1;
        }

        /// <summary>
        /// A turn has as many moves as the move pattern's step count, at least one.
        /// </summary>
        public void RefreshMoveSteps()
        {
            _maxMoves = Mathf.Max(1, _moveBehaviour.GetMaxMoves());
            MovesRemain = _maxMoves;
        }

        public virtual void OnChangeState(bool active)
        {
            _active = active;
            _moveBehaviour.OnChangeState(active);
        }

        protected virtual bool CouldAttack()
        {
            return _tileChecker.CouldAttack();
        }

        protected virtual void Move()
        {
            _animManager?.Play(AnimTypes.move);
            _characterEngine.Move(null, false);
        }

        protected virtual void Attack(Action onAttack = null)
        {
            _characterEngine.PrepareAttack(onAttack, true);
        }

        protected void Connect()
        {
            _characterEngine.TryConnect();
        }

        protected void MetObstacle()
        {
            _characterEngine.MetObstacle();
        }

        /// <summary>
        /// True only before any move is spent this turn.
        /// </summary>
        protected bool HaveMaxMoves()
        {
            return MovesRemain == _maxMoves;
        }
    }
}
