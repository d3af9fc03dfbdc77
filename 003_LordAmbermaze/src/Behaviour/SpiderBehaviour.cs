/*
 * Drives a two-turn enemy. One MakeMove prepares, plays the prepare animation and waits. The next
 * one attacks and hands TryMove to Attack as its callback, so the move follows the attack. TryMove
 * tries the current direction first; when it can neither move nor connect, it asks the move
 * behaviour to wait and retries once in the direction it then reports.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;

namespace LordAmbermaze.Behaviour {

    public class SpiderBehaviour : MoveAttackBehaviour
    {
        /// <summary>
        /// True between the prepare turn and the attack turn; TryMove clears it.
        /// </summary>
        private bool _prepared;

        public override void Init(UnityEngine.Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            _moveBehaviour.RecalcMoveDirection();
            UnityEngine.Vector2 direction = MoveVector.Direction();
            _animManager.Turn(direction);
        }
        

        public override void MakeMove()
        {
            if(MovesRemain < 1) return;
            
            _moveBehaviour.RecalcMoveDirection();
            UnityEngine.Vector2 direction = MoveVector.Direction();
            _tileChecker.UpdateChecker(direction);
            
            if (_prepared)
            {
                Attack(TryMove);
            }
            else
            {
                Prepare();
            }
        }
        
        
        private void TryMove()
        {
            _prepared = false;
            if (_tileChecker.CouldMove())
            {
                UnityEngine.Vector2 direction = MoveVector.Direction();
                _animManager.Turn(direction);
                Move();
            }
            else if (_tileChecker.ShouldConnect())
            {
                Connect();
            }
            else
            {
                // The direction is read again after this call, so the retry uses whatever
                // direction the move behaviour now gives.
                _moveBehaviour.Wait();
                UnityEngine.Vector2 turnDirection = MoveVector.Direction(); 
                _animManager.Turn(turnDirection);
                _tileChecker.UpdateChecker(turnDirection);
            
                if (_tileChecker.CouldMove())
                {
                    Move();
                }
                else if (_tileChecker.ShouldConnect())
                {
                    Connect();
                }
            }
        }

        private void Prepare()
        {
            // When the way ahead is blocked, only the facing animation turns around; the stored
            // direction stays as it is.
            if(!_tileChecker.CouldMove())
            {
                UnityEngine.Vector2 direction = MoveVector.Direction(); 
                _animManager.Turn(direction * -1);
            }

            _animManager.Play(AnimTypes.prepare);
            _prepared = true;
            _characterEngine.Wait();
        }

        protected override void Move()
        {
            // Guarded so that Move still asks the engine to move when no animation manager is set.
            if (_animManager != null)
            {
                _animManager.Play(AnimTypes.move);
            }

            _characterEngine.Move(null, false);
        }
    }

}
