/*
 * Drives a stationary attacker that does nothing on its own turn and attacks only when Trigger is
 * called. MoveVector is set once in Awake from the serialized direction. The other IBehaviour
 * members are empty.
 */
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class FireOnTrigger : MonoBehaviour, IBehaviour, ITrigerable
    {
        [SerializeField] private EMoveDirection _direction;

        public Vector2 MoveVector { get; private set; }
        public int MovesRemain { get; private set; }
	
        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;


        private void Awake()
        {
            MoveVector = WELSANIA.Core.Utils.DirectionToVector(_direction);
        }

        public void Trigger()
        {
            // Attack skips the attack if the engine already moved this turn.
            Attack();
        }

        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _characterEngine = characterEngine;
        }

        public virtual void MakeMove()
        {

        }

        protected virtual void Attack()
        {
            if (_characterEngine.MoveMade) return;
			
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
    }
}
