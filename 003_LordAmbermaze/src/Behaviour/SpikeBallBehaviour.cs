/*
 * Drives a rolling hazard whose attack is just another move. Attack calls Move, which plays an
 * animation chosen from the direction, moves the character and plays the dash sound. When oneTime
 * is set, the first Move is spent as a wait and clears the flag. Start switches the state on and
 * draws the warning immediately.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour {
    
    public class SpikeBallBehaviour : MoveAttackBehaviourHighlighted, IBehaviourConnection
    {
        [SerializeField] private bool oneTime;

        protected override void Start()
        {
            OnChangeState(true);
            OnMoveFinish();
        }

        protected override void Move()
        {
            Vector2 moveVector = MoveVector.Direction();
            if (oneTime)
            {
                _characterEngine.Wait();
                oneTime = false;
            }
            else
            {
                OnMove(moveVector);
                _characterEngine.Move(null, false);
                SoundManager.PlaySound(SoundType.hero_dash);
            }
        }

        protected override void Attack(Action onAttack = null)
        {
            Move();
        }

        /// <summary>
        /// Returns true when a move or connection starts after _moveBehaviour.Wait. Otherwise it
        /// attacks only if the base CouldAttack allows it, and returns false.
        /// </summary>
        public override bool Wait()
        {
            _moveBehaviour.Wait();
            Vector2 direction = MoveVector.Direction(); 
            _tileChecker.UpdateChecker(direction);
            
            if (_tileChecker.CouldMove())
            {
                _animManager.Turn(direction);
                Move();
                return true;
            }

            if (_tileChecker.ShouldConnect())
            {
                Connect();
                return true;
            }
            
            if (CouldAttack())
            {
                Attack();
            }
            return false;
        }

        private void OnMove(Vector2 moveVector)
        {
            AnimTypes animTypes = AnimTypeUtils.GetMoveAnimType(moveVector);
            _animManager.Play(animTypes);
        }

        /// <summary>
        /// Lets a connected partner play this ball's move animation for the vector it moves by.
        /// </summary>
        public void OnConnectionMove(Vector2 moveVector)
        {
            OnMove(moveVector);
        }
    }
}
