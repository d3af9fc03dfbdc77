/*
 * Drives a fire hazard that, while active, attacks on every (_waitTurns + 1)th MakeMove and raises
 * the prepare animation parameter on the turn before. SetActivate can change its state at most
 * once per finished turn, because the TurnFinished event reopens that gate.
 */
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.DamageHandler;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public class FireBehaviour : MonoBehaviour, IBehaviour, IActivatable
	{
		public Vector2 MoveVector { get; private set; }
		public int MovesRemain { get; private set; }
		
		[SerializeField] private int _waitTurns = 1;
	
		protected ICharacterEngine _characterEngine;
		protected IMoveBehaviour _moveBehaviour;
		
		private AnimStateDamageHandler _damageHandler;
		private int _needWaitTurns;
		[SerializeField] private bool _active;
		private IAnimManager _animManager;
		private bool _couldUpdate = true;

		public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
		{
			_characterEngine = characterEngine;
		
			_damageHandler = GetComponentInChildren<AnimStateDamageHandler>();
			_damageHandler.Init(transform);
			_damageHandler.active = _active;
			
			_animManager = moveTransform.GetComponentInChildren<IAnimManager>();

			// When activated in the inspector, the damage handler is hit after 0.2 seconds, the
			// same call SetActivate makes on each toggle.
			if (_active)
			{
				Utils.SetTimeOut(() =>
				{
					_damageHandler.GetHit();
					_active = true;
				}, 0.2f);
			}
		}

		public virtual void MakeMove()
		{
			if (!_active)
			{
				return;
			}
			
			// Trace with _waitTurns 1: the counter starts at 0, so the first active move attacks
			// and sets it to 1. The next move drops it to 0 and sets prepare, and the move after
			// that attacks again.
			if (_needWaitTurns > 0)
			{
				_needWaitTurns--;

				if (_needWaitTurns <= 0)
				{
					_animManager.SetParameter(AnimParam.prepare, true);
				}
				
				return;
			}

			_needWaitTurns = _waitTurns;
			Attack();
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
			_couldUpdate = true;
		}

		protected virtual void Prepare()
		{
		
		}

		protected virtual void Attack()
		{
			// If the engine has already moved this turn, no attack happens, but MakeMove has still
			// reset the wait counter.
			if (_characterEngine.MoveMade) return;
			
			_characterEngine.UrgentAttack();
			_animManager.SetParameter(AnimParam.prepare, false);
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
			// Calls after the first one in a turn are ignored until TurnFinished sets _couldUpdate
			// again.
			if (!_couldUpdate)
			{
				return;
			}
			
			_active = activate;
			_couldUpdate = false;
			_damageHandler.GetHit();
		}
	}
}
