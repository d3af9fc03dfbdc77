/*
 * Steps an enemy along its path to the player with no attack step of its own: each turn it
 * recomputes the direction and turns, then moves, connects, reacts to an obstacle or, failing all
 * three, spends the move.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;

namespace LordAmbermaze.Behaviour
{
    public class MoveBehaviour : MoveAttackBehaviour
    {
        public override void MakeMove()
        {
            if (MovesRemain < 1)
                return;

            _moveBehaviour.RecalcMoveDirection();
            var direction = MoveVector.Direction();
            _animManager.Turn(direction);
            _tileChecker.UpdateChecker(direction);

            // Options are tried in order: a free cell comes before connecting, which comes before
            // the obstacle reaction.
            if (_tileChecker.CouldMove())
            {
                Move();
                return;
            }

            if (_tileChecker.ShouldConnect())
            {
                Connect();
                return;
            }

            if (HaveMaxMoves())
            {
                MetObstacle();
                return;
            }
            
            _characterEngine.SpendMove(true);
        }
    }
}
