/*
 * Drives a diagonal lightning-wave attack: each attack direction is looked up in a table that
 * gives a start offset and a step, and that produces a diagonal line of cells measured from the
 * battle ground's position. PrepareAttack plays the prepare animation and blinks those cells red.
 * Attack clears the blink and holds the animation block. When the jump animation calls back, it
 * asks the LightingWaveManager for one wave per cell, releases the block and raises the caller's
 * callback. Init must run first, because it fetches the animator, wave manager and blocker from
 * the moving transform's hierarchy.
 */
using System.Collections.Generic;

using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using UnityEngine;
using WELSANIA.Core;
using System;

namespace LordAmbermaze.Attackers
{
	public class JukElectricDiagWaveAttacker : MonoBehaviour
	{
		protected IAnimManager _animManager;
		protected IProjectileFactory _projectileFactory;
		private LightingWaveManager _waveManager;

		protected Transform _moveTransform;
		IBlocker _blocker;

		/// <summary>
		/// Each key is a diagonal attack direction; a direction must match a key exactly, or no
		/// cells are produced. Each value gives where the line starts, relative to the battle
		/// transform, and which diagonal it walks along.
		/// </summary>
		private Dictionary<Vector2, WaveData> waveDataDict = 
		    new Dictionary<Vector2, WaveData>
		    {
		        { Vector2.left + Vector2.up, new WaveData(new Vector2(6.5f, 2.5f), Vector2.left + Vector2.down) },
		        { Vector2.left + Vector2.down, new WaveData(new Vector2(6.5f, -3.5f), Vector2.left + Vector2.up) },
		        { Vector2.right + Vector2.down, new WaveData(new Vector2(-6.5f, -3.5f), Vector2.right + Vector2.up) },
		        { Vector2.right + Vector2.up, new WaveData(new Vector2(-6.5f, 2.5f), Vector2.right + Vector2.down) }
		    };

		List<Vector2> attackCellList = new List<Vector2>();

		IBattleManager _battleManager;
		[SerializeField] SlotType[] targetSlots;

		public virtual void Init(IBattleManager battleManager, Transform moveTransform)
		{
			_battleManager = battleManager;
			_animManager = moveTransform.GetComponentInChildren<IAnimManager>();
			_waveManager = moveTransform.GetComponentInChildren<LightingWaveManager>();
			// The wave manager is found in the mover's children and set up here, so
			// AttackDirection cannot work before Init.
			_waveManager.Init(battleManager, moveTransform);
			_moveTransform = moveTransform;
			_blocker = battleManager.Blocker;
		}

		public void Attack(IBattleCollider charCollider) { }

		public virtual void Attack(Vector2 attackDirection, Vector2 waveMoveDirection, Action onAttackMoment = null)
		{
			SetHighlight(false);

			_blocker.Block(Blocks.AnimationBlock);
			var attackCells = GetAttackCells(attackDirection);
			// The block taken above is released only inside this callback, after every wave has
			// been requested. Until the jump animation reaches its callback, the AnimationBlock
			// stays held.
			_animManager.Play(AnimTypes.jump, () =>
			{
				foreach (var delta in attackCells)
				{
					AttackDirection(delta, waveMoveDirection);
				}
				_blocker.Unblock(Blocks.AnimationBlock);

				onAttackMoment?.Invoke();
			});
		}
		private ICollection<Vector2> GetAttackCells(Vector2 attackDirection)
		{
			List<Vector2> cells = new List<Vector2>();
			if (waveDataDict.TryGetValue(attackDirection, out var data))
			{
				// The loop bound is inclusive, so a line yields length + 1 cells. For the up-left
				// key, cell i is the battle position plus (6.5 - i, 2.5 - i): i = 0 gives (6.5,
				// 2.5) and i = 1 gives (5.5, 1.5).
				for (int i = 0; i <= data.length; i++)
				{
					cells.Add((Vector2)_battleManager.BattleGround.BattleTransform.position + data.startPos + data.moveDirection * i);
				}
			}
			return cells;
		}
		public void SetHighlight(bool active, ICollection<Vector2> attackCells = null)
		{
			if (active)
			{
				// The instance ID keys the blink set, so the removal branch clears only the cells
				// this component highlighted.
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

		public void PrepareAttack(Vector2 attackDirection)
		{
			var attackCells = GetAttackCells(attackDirection);
			_animManager.Play(AnimTypes.prepare);
			SetHighlight(true, attackCells);
		}

		protected virtual void AttackDirection(Vector2 delta, Vector2 fireVector)
		{
			// The check looks one step ahead of the cell along fireVector, while the wave is
			// spawned one step behind it and moves along fireVector.
			if (_waveManager.CouldCreate(delta + fireVector))
			{
				_waveManager.CreateLightningWave(delta - fireVector, fireVector);
			}
		}
	}
}
