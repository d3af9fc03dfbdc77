/*
 * Drives a fire hazard that attacks from the TurnFinished event rather than from MakeMove. It
 * starts inactive, because _active is not serialized, and only SetActivate switches it on. Once
 * active, it attacks when its counter is at zero and then waits _waitTurns finished turns before
 * the next attack.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.DamageHandler;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public class FireBehaviourOnFinish : MonoBehaviour, IBehaviour, IActivatable
	{
		public Vector2 MoveVector { get; private set; }
		public int MovesRemain { get; private set; }
		
		[SerializeField] private int _waitTurns = 1;
	
		protected ICharacterEngine _characterEngine;
		protected IMoveBehaviour _moveBehaviour;
		
		private AnimStateDamageHandler _damageHandler;
		private int _needWaitTurns;
		private bool _active;

		public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
		{
			_characterEngine = characterEngine;
		
			_damageHandler = GetComponentInChildren<AnimStateDamageHandler>();
			_damageHandler.Init(transform);
			_damageHandler.active = _active;
		}

		public virtual void MakeMove()
		{
			
		}

		private void OnEnable()
		{
			EventManager.StartListening(EventList.TurnFinished, TurnFinished);
		}
		
		private void OnDisable()
		{
			EventManager.StopListening(EventList.TurnFinished, TurnFinished);
		}
		
		private void TurnFinished()
		{
			// An inactive hazard keeps its counter as it is, so on reactivation it resumes the
			// countdown it had.
			if (!_active)
			{
				return;
			}
			
			if (_needWaitTurns > 0)
			{
				_needWaitTurns--;
				return;
			}

			_needWaitTurns = _waitTurns;
			// Unlike FireBehaviour, this attack does not check MoveMade and sets no prepare
			// animation.
			_characterEngine.UrgentAttack();
		}

		protected virtual void Prepare()
		{
		
		}

		protected virtual void Attack()
		{
		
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
		
		public void SetActivate(bool activate)
		{
			// No per-turn gate here, so every call changes the state and hits the damage handler.
			_active = activate;
			_damageHandler.GetHit();
		}
	}
}
