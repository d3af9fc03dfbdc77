/*
 * Marks in red the next cell a move-and-attack enemy will step into. After each finished move,
 * OnMoveFinish clears the old mark and, while the enemy is alive and active, recomputes the
 * direction and paints one cell ahead. OnChangeState keeps the activation flag and the move-finish
 * subscription in step, and death or destruction removes the mark.
 */
using WELSANIA.Core;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class MoveAttackBehaviourHighlighted : MoveAttackBehaviour, IHaveOnDeathEvent
    {
        /// <summary>
        /// Set by OnDeathEvent; stops OnMoveFinish from painting again.
        /// </summary>
        private bool death;

        /// <summary>
        /// Holds the last value passed to OnChangeState; OnMoveFinish paints only while it is true.
        /// </summary>
        private bool active;

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            characterEngine.SubscribeOnMoveFinish(OnMoveFinish);
        }

        protected virtual void Start()
        {
            if (_active)
                OnMoveFinish();
        }

        /// <summary>
        /// The old mark is removed before the early return, so a dead or inactive enemy keeps no
        /// red cell.
        /// </summary>
        protected void OnMoveFinish()
        {
            RemoveHighlight();
            if (death || !active)
            {
                return;
            }
            
            _moveBehaviour.RecalcMoveDirection();
            var direction = MoveVector.Direction();
            HighlightDirection(direction);
        }

        protected virtual void HighlightDirection(Vector2 direction)
        {
            CellHighlightManager.Instance.SetCellsColor(
                GetInstanceID(),
                new []{(Vector2) _characterTransform.position + direction},
                CellHighlightType.Red
            );
        }

        public override void OnChangeState(bool active)
        {
            this.active = active;
            base.OnChangeState(active);
            if (!active)
            {
                RemoveHighlight();
                _characterEngine.UnSubscribeOnMoveFinish(OnMoveFinish);
            }
            else
            {
                // Removing the handler before adding it again keeps activation from stacking a
                // second registration on top of the one made in Init.
                _characterEngine.UnSubscribeOnMoveFinish(OnMoveFinish);
                _characterEngine.SubscribeOnMoveFinish(OnMoveFinish);
            }
        }

        public virtual void OnDeathEvent()
        {
            RemoveHighlight();
            death = true;
        }

        protected void RemoveHighlight()
        {
            CellHighlightManager.Instance.RemoveCellsColor(GetInstanceID());
        }

        /// <summary>
        /// Clears the mark so no red cell outlives the object.
        /// </summary>
        private void OnDestroy()
        {
            RemoveHighlight();
        }
    }
}
