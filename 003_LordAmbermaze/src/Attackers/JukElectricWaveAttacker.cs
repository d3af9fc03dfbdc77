/*
 * Drives a straight lightning-wave attack that sweeps a full row or column of the arena. A
 * horizontal attack direction produces a column of cells at the mover's x, and a vertical one
 * produces a row at the mover's y. Both are shifted by a per-direction offset from the
 * directionDelta table. PrepareAttack plays the prepare animation and blinks those cells. Attack
 * clears the blink and holds the animation block. When the jump animation calls back, it sends one
 * wave per cell in the attack direction, releases the block and raises the callback. Init must run
 * before either call.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Damage;

namespace LordAmbermaze.Attackers
{
	public class JukElectricWaveAttacker : MonoBehaviour, IAttacker
	{
		protected IAnimManager _animManager;
		protected IProjectileFactory _projectileFactory;
		private LightingWaveManager _waveManager;

		protected Transform _moveTransform;
		IBlocker _blocker;

		/// <summary>
		/// The offset applied to every cell for each direction: down and right shift two cells, up
		/// and left shift one. Any direction that is not a key yields no cells.
		/// </summary>
		private Dictionary<Vector2, Vector2> directionDelta = new Dictionary<Vector2, Vector2>()
		{
			{ Vector2.up, Vector2.up },
			{ Vector2.down, Vector2.down*2 },
			{ Vector2.left, Vector2.left },
			{ Vector2.right, Vector2.right*2 }
		};

		/// <summary>
		/// These bounds are used as absolute coordinates. They are not offset by the battle
		/// transform.
		/// </summary>
		private Vector2 MinWaveRange = new Vector2(-6.5f, -3.5f);
		private Vector2 MaxWaveRange = new Vector2(6.5f, 2.5f);

		List<Vector2> attackCellList = new List<Vector2>();

		IBattleManager _battleManager;
		[SerializeField] SlotType[] targetSlots;

		public virtual void Init(IBattleManager battleManager, Transform moveTransform)
		{
			_battleManager = battleManager;
			_animManager = moveTransform.GetComponentInChildren<IAnimManager>();
			_waveManager = moveTransform.GetComponentInChildren<LightingWaveManager>();
			_waveManager.Init(battleManager, moveTransform);
			_moveTransform = moveTransform;
			_blocker = battleManager.Blocker;
		}

		public void Attack(IBattleCollider charCollider) { }

		public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
		{
			SetHighlight(false);

			_blocker.Block(Blocks.AnimationBlock);
			var attackCells = GetAttackCells(attackDirection);
			_animManager.Play(AnimTypes.jump, () =>
			{
				foreach (var delta in attackCells)
				{
					// Here the attack direction itself is the wave's travel vector.
					AttackDirection(delta, attackDirection);
				}
				_blocker.Unblock(Blocks.AnimationBlock);

				onAttackMoment?.Invoke();
			});
		}
		private ICollection<Vector2> GetAttackCells(Vector2 attackDirection)
		{
			List<Vector2> attackCells = new List<Vector2>();
			if (directionDelta.TryGetValue(attackDirection, out var delta))
			{
				// With the current bounds, width is 13 and height is 6.
				float width = MaxWaveRange.x - MinWaveRange.x;
				float height = MaxWaveRange.y - MinWaveRange.y;
				// A mostly horizontal direction builds a vertical column. For right, j = 0..6
				// gives 7 cells with y from -3.5 to 2.5 at x = mover.x + 2. Otherwise, j = 0..13
				// gives a 14-cell row from x = -6.5 to 6.5 at the mover's y, plus the offset.
				if (Mathf.Abs(attackDirection.x) > Mathf.Abs(attackDirection.y))
				{
					for (int j = 0; j <= height; j++)
					{
						attackCells.Add(new Vector2(_moveTransform.position.x, j + MinWaveRange.y) + delta);
					}
				}
				else
				{
					for (int j = 0; j <= width; j++)
					{
						attackCells.Add(new Vector2(j + MinWaveRange.x, _moveTransform.position.y) + delta);
					}
				}
			}
			return attackCells;
		}
		public void SetHighlight(bool active, ICollection<Vector2> attackCells = null)
		{
			if (active)
			{
				CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), attackCells, CellHighlightType.Red);
			}
			else
			{
				CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
			}
		}
		private void OnDisable()
		{
			SetHighlight(false);
		}

		public void PrepareAttack(Vector2 direction)
		{
			var attackCells = GetAttackCells(direction);
			_animManager.Play(AnimTypes.prepare);
			SetHighlight(true, attackCells);
		}
		protected virtual void AttackDirection(Vector2 delta, Vector2 fireVector)
		{
			// The creation check looks one step past the cell, while the wave starts one step
			// before it.
			if (_waveManager.CouldCreate(delta + fireVector))
			{
				_waveManager.CreateLightningWave(delta - fireVector, fireVector);
			}
		}
	}
}
