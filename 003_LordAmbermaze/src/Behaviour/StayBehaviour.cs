/*
 * Gives the monster one move per turn and passes that move straight to the character engine's
 * Wait; waits, finished moves and state changes are ignored.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Never moves or attacks: every turn is spent waiting.
    /// </summary>
    public class StayBehaviour : MonoBehaviour, IBehaviour
    {
        private ICharacterEngine _characterEngine;

        public Vector2 MoveVector => Vector2.zero;
        public int MovesRemain { get; private set; }

        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _characterEngine = characterEngine;
            RefreshMoveSteps();
        }

        public void MakeMove()
        {
            // Once the move is spent, later calls do nothing until RefreshMoveSteps sets the count
            // back to one.
            if (MovesRemain < 1)
                return;
            _characterEngine.Wait();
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
            // Starting from one, either argument brings the count to zero.
            MovesRemain -= all ? MovesRemain : 1;
        }

        public void RefreshMoveSteps()
        {
            MovesRemain = 1;
        }

        public void OnChangeState(bool active)
        {
        }
    }
}
