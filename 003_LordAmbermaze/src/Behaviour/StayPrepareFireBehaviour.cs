/*
 * A stationary attacker that cycles through waiting, preparing and attacking on its turns. The
 * attack cells are one step along each fire direction whose tile type is in targetSlots. While it
 * is prepared, these cells blink red. A push preview moves the highlight to the new position, and
 * a cancelled push restores it. Disabling the object or its death clears the highlight. When phase
 * is 2, Start calls Prepare, which uses the animation manager and engine from Init, so Init must
 * have run by then.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using WELSANIA.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public class StayPrepareFireBehaviour : MonoBehaviour, IBehaviour, IHaveOnDeathEvent, IChangeOnPush
	{
		[SerializeField] private EMoveDirection _direction;
		protected ICharacterEngine _characterEngine;
		protected ITileChecker _tileChecker;
		protected IMoveBehaviour _moveBehaviour;
		public Vector2 MoveVector { get; private set; }
		public int MovesRemain { get; private set; }

		protected virtual float time => 0.3f;

		[SerializeField] private SlotType[] targetSlots;
		[SerializeField] private int phase;
		private int _waitedTurns;
		[SerializeField] private int _waitTurns = 1;
		protected bool _prepared;
		protected bool _willBePushed;
		private bool initialized;
		private bool _active;
		protected IAnimManager _animManager;
		[SerializeField] private EMoveDirection[] _fireDirections;
		private ICollection<Vector2> _attackCells;
		private IBattleGround _battleGround;

		/// <summary>
		/// The delta shifts the origin, which lets OnWillPush preview the cells as they would be
		/// after a push.
		/// </summary>
		private ICollection<Vector2> GetAttackCells(Vector2 delta)
		{
			return _fireDirections
				.Select(direction => Utils.DirectionToVector(direction) + (Vector2) transform.position + delta)
				.Where(pos =>
				{
					SlotType slotType = _battleGround.GetTileData(pos).slotType;
					_battleGround.CheckNextMovePos(pos);
					if (!targetSlots.Contains(slotType)) return false;
					return true;
				}).ToList();
		}

		private void Awake()
		{
			MoveVector = Utils.DirectionToVector(_direction);
		}

		private void Start()
		{
			SetPhase();
		}

		public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
		{
			_characterEngine = characterEngine;
			// The counter starts fully waited, and SetPhase then adjusts it.
			_waitedTurns = _waitTurns;
			_animManager = transform.GetComponentInChildren<IAnimManager>();
			_battleGround = moveTransform.GetComponentInParent<IBattleGround>();
		}

		public virtual void MakeMove()
		{
			_willBePushed = false;
			// With _waitTurns 1 and phase 1 the counter starts at 1. Move 1 prepares, move 2
			// attacks and resets to 0, move 3 waits, and move 4 prepares again.
			if (_waitedTurns < _waitTurns)
			{
				_waitedTurns++;
				return;
			}

			if (_prepared)
			{
				_waitedTurns = 0;
				_prepared = false;

				Attack();
				return;
			}

			Prepare();
		}

		private void SetPhase()
		{
			// Shifts the starting count by phase − 1. With _waitTurns 1, phase 2 gives a count of
			// 2 and prepares at once, so the first move attacks.
			_waitedTurns--;
			_waitedTurns += phase;
			if (phase == 2)
			{
				Prepare();
				return;
			}

			if (phase == 3)
			{
				_waitedTurns = 0;
			}

		}

		public void OnAttack()
		{
			_characterEngine.UrgentAttack();
		}

		protected virtual void Attack()
		{
			_animManager.Play(AnimTypes.attack);
			float t = time;
			// A faster time scale shortens the delay. 0.3 s at scale 2 becomes 0.15 s.
			t /= GameMaster.TimeScale;
			_characterEngine.Wait();
			// The engine waits, and the attack fires after the delay that follows the animation
			// start.
			Utils.SetTimeOut(_characterEngine.UrgentAttack, t);
			ClearCells();
		}

		protected virtual void Prepare()
		{
			_animManager.Play(AnimTypes.prepare);
			HighlightCells();
			_prepared = true;
			_characterEngine.Wait();
		}

		#region Include own logic

		protected void Move()
		{

		}

		public bool Wait()
		{
			_characterEngine.Wait();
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

		private void HighlightCells()
		{
			// The value returned by the highlight call is discarded.
			_ = CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), GetAttackCells(Vector2.zero), CellHighlightType.Red);
		}

		public void ClearCells()
		{
			CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
		}

		public void OnWillPush(Vector2 pushVector)
		{
			// Only a prepared attacker shows cells, so only then is a preview needed.
			if (!_prepared) return;
			ICollection<Vector2> cells = GetAttackCells(pushVector);
			ClearCells();
			CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), cells, CellHighlightType.Red);
		}

		public void OnPush()
		{
			_willBePushed = true;
		}

		public void OnWillUnpush()
		{
			// If the push really happened, the preview is kept. MakeMove resets the flag on the
			// next turn.
			if (!_prepared || _willBePushed) return;
			ClearCells();
			HighlightCells();
		}

		private void OnDisable()
		{
			ClearCells();
		}

		public void OnDeathEvent()
		{
			ClearCells();
		}
	}
}
