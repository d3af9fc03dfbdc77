/*
 * Attacks only when an explosion triggers it and never acts on its own turn. Trigger calls Attack,
 * which asks the character engine for an urgent attack unless a move was already made. Awake turns
 * the serialized direction into MoveVector, and Init keeps only the engine. The other behaviour
 * members are empty, and Wait reports false.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.InteractableSlots;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class ExplosionFireOnTrigger : MonoBehaviour, IBehaviour, IExplosionTrigerable
    {
        public Vector2 MoveVector { get; private set; }
        public int MovesRemain { get; private set; }

        [SerializeField] private EMoveDirection _direction;

        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;

        private void Awake()
        {
            // MoveVector is fixed once at Awake from the inspector direction and never changes
            // afterward.
            MoveVector = Utils.DirectionToVector(_direction);
        }

        public void Trigger()
        {
            Attack();
        }
        #region FSM

        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            // The tile checker and move transform are ignored, so _tileChecker and _moveBehaviour
            // stay unassigned.
            _characterEngine = characterEngine;
        }

        public virtual void MakeMove()
        {
        }

        protected virtual void Attack()
        {
            // If the engine has already made a move, the trigger does nothing, so no second action
            // is taken.
            if (_characterEngine.MoveMade) 
                return;
            
            _characterEngine.UrgentAttack();
        }

        protected void Move()
        {
        }

        public bool Wait()
        {
            return false;
        }

        public void OnMoveDone()
        {
            
        }

        public void SpendMove(bool all = false)
        {
            
        }

        public void RefreshMoveSteps()
        {
            
        }

        public void OnChangeState(bool active)
        {
            
        }

        #endregion
    }
}
