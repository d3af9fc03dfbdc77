/*
 * Drives an enemy that repeats a three-turn cycle of moving, preparing and then attacking. While
 * prepared, it exposes the side behind it and marks red the straight line of cells behind it that
 * its attack covers. Pushes shift that highlight before they happen, and unpushes restore it. The
 * highlight is cleared on attack, move, state change, death and destroy.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.Vulnerability;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public class FireflyBehaviour : MoveAttackBehaviour, IHaveOnDeathEvent, IChangeOnPush
	{
		/// <summary>
		/// Starting in Attack means the first MakeMove tries to move, the second prepares and the
		/// third attacks, after which the cycle repeats.
		/// </summary>
		private MoveState _currentState = MoveState.Attack;

		[SerializeField] private bool _prepared;
		[SerializeField] private bool _willBePushed;
	
		public Vector2 LastMoveDirection;
		/// <summary>
		/// Reused for every highlight, since CalcHighlightCells clears it before refilling it.
		/// </summary>
		private ICollection<Vector2> _highlighCells = new List<Vector2>();
	
		[SerializeField] private int delayBetweenAttacks;
		private int currentAttackTry;

		private IBattleManager _battleManager;
		protected SlotType[] obstacles = new[]
			{SlotType.Obstacle, SlotType.DestructibleObject, SlotType.Enemy, SlotType.Wall};

		private ChangeableVulnerabilitySide vulnerability;

		bool CouldAttack()
		{
			// Trace with delayBetweenAttacks 2: calls 1 and 2 return false and raise the counter
			// to 1 and 2, and call 3 returns true and resets it. A delay of 0 always allows the
			// attack.
			if (delayBetweenAttacks > 0 && currentAttackTry < delayBetweenAttacks)
			{
				currentAttackTry++;
				return false;
			}
			
			currentAttackTry = 0;
			return true;
		}

		void Rotate(Vector2 direction)
		{		
			_animManager.Rotate(direction);
		}

		public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
		{
			base.Init(moveTransform, characterEngine, tileChecker);
		
			vulnerability = moveTransform.GetComponentInChildren<ChangeableVulnerabilitySide>();
			vulnerability.WeakSide = Vector2.zero;

			_moveBehaviour.RecalcMoveDirection();
			Vector2 direction = MoveVector.Direction();
			Rotate(direction);
		
			_battleManager = moveTransform.GetComponentInParent<IBattleManager>();
		
			characterEngine.SubscribeOnMoveStart(()=>
			{
				_animManager.Play(AnimTypes.move);
			});
			
			if (_prepared)
			{
				_animManager.Play(AnimTypes.prepare);
			}
		}

		public override void MakeMove()
		{
			if (MovesRemain < 1) return;
		
			// The push flag from the previous turn is dropped so that unpush handling works again
			// this turn.
			_willBePushed = false;
			_moveBehaviour.RecalcMoveDirection();
			Vector2 direction = MoveVector.Direction();
			_tileChecker.UpdateChecker(direction);

			if (_currentState == MoveState.Prepare)
			{
				Attack();
				_currentState = MoveState.Attack;
			}else if (_currentState == MoveState.Attack)
			{
				TryMove();
				_currentState = MoveState.Move;
			} else if (_currentState == MoveState.Move)
			{
				Prepare();
				_currentState = MoveState.Prepare;
			}
			else
			{
				// Reached only if _currentState holds a value other than the three handled ones.
				OnMoveFinish();
				_characterEngine.Wait();
			}
		}

		private void TryMove()
		{
			// If it cannot move, it connects when the tile checker says so, and otherwise stays
			// put. Either way the state still advances to Move.
			if (_tileChecker.CouldMove())
			{
				Vector2 direction = MoveVector.Direction();
				Rotate(direction);
				Move();
			}
			else if (_tileChecker.ShouldConnect())
			{
				Connect();
			}
		}

		public override bool Wait()
		{
			_moveBehaviour.Wait();
			Vector2 direction = MoveVector.Direction();
			Rotate(direction);
			_tileChecker.UpdateChecker(direction);
			
			return false;
		}

		protected override void Attack(System.Action onAttack = null)
		{
			_animManager.Play(AnimTypes.attack);
			vulnerability.WeakSide = Vector2.zero;
			_prepared = false;
			// A skipped attack still plays the animation, drops the weak side and clears the
			// highlight.
			if (CouldAttack())
			{
				_characterEngine.PrepareAttack(onAttack);
			}

			ClearCells();
		}

		private void Prepare()
		{
			_animManager.Play(AnimTypes.prepare);
			Vector2 prepareDirection = MoveVector.Direction();
			// The weak side is opposite the last facing, the same direction in which the highlight
			// line runs.
			vulnerability.WeakSide = -(_animManager.LastRotateDirection);
			SoundManager.PlaySound(SoundType.summon_lightning, 0f);
			_prepared = true;
			OnMoveFinish();
			_characterEngine.Wait();
		}

		protected override void Move()
		{
			LastMoveDirection = MoveVector.Direction();
			ClearCells();
			_characterEngine.Move();
		}

		protected void CalcHighlightCells(Vector2 direction, Vector2 delta)
		{
			_highlighCells.Clear();
			Vector2 curPosition = transform.position;
		
			// The walk stops before the first obstacle, enemy or wall and never goes past 18
			// cells. Each kept cell is shifted by delta, so a push highlights where the line will
			// be.
			for (int i = 1; i < 20; i++)
			{
				curPosition += direction;
				TileData tileData = _battleManager.BattleGround.GetTileData(curPosition);
				if (obstacles.Contains(tileData.slotType) || i == 19)
				{
					break;
				}
				_highlighCells.Add(curPosition + delta);
			}
		}

		protected void OnMoveFinish()
		{
			ClearCells();
			_moveBehaviour.RecalcMoveDirection();
			HighlightCells(Vector2.zero);
		}
	
		private void HighlightCells(Vector2 delta)
		{
			CalcHighlightCells(-_animManager.LastRotateDirection, delta);
			SingletonOne<CellHighlightManager>.Instance.SetCellsColor(GetInstanceID(), _highlighCells, CellHighlightType.Red);
		}

		public override void OnChangeState(bool active)
		{
			base.OnChangeState(active);
			ClearCells();
		}

		public void OnDeathEvent()
		{
			ClearCells();
		}

		public void ClearCells()
		{
			// The null-conditional call does nothing when no highlight manager instance exists.
			SingletonOne<CellHighlightManager>.Instance?.RemoveCellsColor(GetInstanceID());
		}

		private void OnDestroy()
		{
			ClearCells();
		}

		public void OnWillPush(Vector2 pushVector)
		{
			// Only a prepared firefly has a highlight to shift.
			if (!_prepared)
			{
				return;
			}

			ClearCells();
			HighlightCells(pushVector);
		}

		public void OnPush()
		{
			_willBePushed = true;
		}

		public void OnWillUnpush()
		{
			// After OnPush has confirmed the push, the shifted highlight is kept instead of
			// restored.
			if (!_prepared || _willBePushed)
			{
				return;
			}
			
			ClearCells();
			HighlightCells(Vector2.zero);
		}
	}
}
