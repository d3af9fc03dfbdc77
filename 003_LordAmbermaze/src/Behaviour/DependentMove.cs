/*
 * Makes a figure follow another by one step a turn. Init records the offset from ControlMonster.
 * MakeMove picks a unit step toward the place that offset gives now and sends it through the tile
 * checker to the character engine, which moves, connects or waits. There is one move per turn:
 * RefreshMoveSteps restores it and SpendMove uses it.
 */
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Keeps the offset it had from ControlMonster at Init, stepping one cell a turn toward that
    /// place (along the longer axis first). Without a living ControlMonster it waits.
    /// </summary>
    public class DependentMove : MonoBehaviour, IBehaviour
    {
        public GameObject ControlMonster;

        private ICharacterEngine _characterEngine;
        private ITileChecker _tileChecker;
        private IAnimManager _animManager;
        private Transform _moveTransform;
        /// <summary>
        /// Fixed at Init, and stays zero when no ControlMonster is set then.
        /// </summary>
        private Vector2 _offset;

        public Vector2 MoveVector { get; private set; }
        public int MovesRemain { get; private set; }

        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _characterEngine = characterEngine;
            _tileChecker = tileChecker;
            _moveTransform = moveTransform;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            if (ControlMonster != null)
                _offset = moveTransform.position - ControlMonster.transform.position;
            // Gives the first turn after Init its move.
            RefreshMoveSteps();
        }

        public void MakeMove()
        {
            if (MovesRemain < 1)
                return;

            MoveVector = GetStep();
            if (MoveVector == Vector2.zero)
            {
                _characterEngine.Wait();
                return;
            }

            _animManager?.Turn(MoveVector);
            // The checker is aimed at the new vector first, since CouldMove and ShouldConnect read
            // it.
            _tileChecker.UpdateChecker(MoveVector);
            if (_tileChecker.CouldMove())
            {
                _animManager?.Play(AnimTypes.move);
                _characterEngine.Move();
            }
            else if (_tileChecker.ShouldConnect())
            {
                _characterEngine.TryConnect();
            }
            else
            {
                _characterEngine.Wait();
            }
        }

        private Vector2 GetStep()
        {
            if (ControlMonster == null || !ControlMonster.activeInHierarchy)
                return Vector2.zero;

            var delta = (Vector2)ControlMonster.transform.position + _offset - (Vector2)_moveTransform.position;
            // Rounded to whole cells, so a gap under half a cell counts as none. For example,
            // delta (2.4, -1.6) gives dx 2 and dy -2; the tie goes to x, so the step is (1, 0).
            var dx = Mathf.RoundToInt(delta.x);
            var dy = Mathf.RoundToInt(delta.y);
            if (dx == 0 && dy == 0)
                return Vector2.zero;
            return Mathf.Abs(dx) >= Mathf.Abs(dy)
                ? new Vector2(System.Math.Sign(dx), 0)
                : new Vector2(0, System.Math.Sign(dy));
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
            // With all set, MovesRemain drops to zero.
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
