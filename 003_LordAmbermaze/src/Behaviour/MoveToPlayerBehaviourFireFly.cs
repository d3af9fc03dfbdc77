/*
 * Runs one turn of an enemy that chases the player along an A* path. Each MakeMove recomputes the
 * path, turns toward it and aims the tile checker, then tries in order to move, attack, connect or
 * report an obstacle. If none of these applies, it gives up its remaining moves. Init must run
 * first, because it caches the AIManager, the animation manager, the character engine and the
 * obstacle slot types used in every turn. MovesRemain starts at zero and is only filled by
 * RefreshMoveSteps, which sets a budget of one move.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.AI;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class MoveToPlayerBehaviourFireFly : MonoBehaviour, IBehaviour
    {
        public Vector2 MoveVector => _moveDirection;
        public int MovesRemain { get; private set; }

        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _tileChecker = tileChecker;
            
            _aIManager = GetComponentInParent<AIManager>();
            _animManager = GetComponentInChildren<IAnimManager>();
            _characterEngine = characterEngine;

            _moveTransform = moveTransform;
            _obstacleSlots = tileChecker.GetObstacleSlots();
        }
        public void MakeMove()
        {
            // Until RefreshMoveSteps has run, or once the budget is spent, the turn does nothing.
            if (MovesRemain < 1)
                return;
            
            // This must run before MoveVector is read, because it updates both _moveDirection and
            // the _couldAttack flag checked below.
            RecalcMoveDirection();
            var saveMoveVector = MoveVector.Direction();
            _animManager.Turn(saveMoveVector);
            _tileChecker.UpdateChecker(saveMoveVector);
            
            // The order of the branches sets the priority. A free tile wins over attacking, and
            // the attack branch also fires when the path shows the player within one step, even if
            // the tile checker finds nothing to attack.
            if (_tileChecker.CouldMove())
            {
                Move();
            }
            else if (_tileChecker.CouldAttack() || _couldAttack)
            {
                Attack();
            }
            else if (_tileChecker.ShouldConnect())
            {
                Connect();
            }
            else if(HaveMaxMoves())
            {
                // An obstacle is reported only while the full budget is unused. With part of it
                // spent, the turn forfeits what is left.
                MetObstacle();
            }
            else
            {
                _characterEngine.SpendMove(true);
            }
        }

        protected bool HaveMaxMoves()
        {
            return MovesRemain == _maxMoves;
        }

        protected void MetObstacle()
        {
            _characterEngine.MetObstacle();
        }

        protected void Connect()
        {
            _characterEngine.TryConnect();
        }

        protected virtual void Attack()
        {
            _characterEngine.PrepareAttack(null, true);
        }

        protected void Move()
        {
            _animManager.Play(AnimTypes.move);
            _characterEngine.Move();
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
            // Passing all drains the whole remainder, so later MakeMove calls return early until
            // RefreshMoveSteps.
            int spend = all ? MovesRemain : 1;
            MovesRemain -= spend;
        }

        public void RefreshMoveSteps()
        {
            MovesRemain = _maxMoves;
        }

        public void OnChangeState(bool active)
        {
        }

        
        void RecalcMoveDirection()
        {
            // diagonal is set to true and never changed here, so the Diagonal path type is chosen.
            var pathType = diagonal ? global::AI.A_Star.PathType.Diagonal : global::AI.A_Star.PathType.Plus;
            var pathToPlayer = _aIManager.GetPathToPlayerDiagonal(_moveTransform.position, _obstacleSlots, pathType);
            // A null path makes the lifted comparison false, so no path means no forced attack. A
            // path of 0 or 1 nodes marks the player as close enough to attack.
            _couldAttack = pathToPlayer?.Count <= 1;
            _moveDirection = _aIManager.GetMoveDirectionToPlayerDiagonal(_moveTransform.position, _obstacleSlots, pathType);
        }


        protected ITileChecker _tileChecker;
        protected IAnimManager _animManager;
        
        ICharacterEngine _characterEngine;
        AIManager _aIManager;

        Vector2 _moveDirection;
        Transform _moveTransform;
        IEnumerable<SlotType> _obstacleSlots;
        bool diagonal = true;
        int _maxMoves = 1;
        bool _couldAttack;
    }
}
