/*
 * Drives a spike-trap attack. During preparation, an AI helper picks target cells, and during the
 * attack, animated spike sprites fall onto those cells. PrepareAttack chooses the cells, stores
 * them for the next attack and for the next call's selection, fires the "spikes_prepare" trigger
 * and blinks the cells red. Attack clears the blink, holds the animation block and plays the
 * attack animation. Its callback drops one renderer per cell in a staggered sequence. Each landing
 * either hits the character on the player's next position or spawns a spike monster. After the
 * last landing, the block is released and the caller's callback runs. PrepareAttack must precede
 * Attack, because attackCells is filled only there.
 */
using DG.Tweening;

using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Projectiles;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using WELSANIA.Core;

using Vector2 = UnityEngine.Vector2;
using LordAmbermaze.Damage;
using LordAmbermaze.AI;
using System;

namespace LordAmbermaze.Attackers
{
	public class JukSpikesAttack : MonoBehaviour, IAttacker
	{
		/// <summary>
		/// One renderer per target cell is needed, because AnimatePoints indexes this array by cell
		/// index.
		/// </summary>
		public SpriteRenderer[] renderers;
		public GameObject _spikePrefab;
		/// <summary>
		/// These slot types are passed to the AI manager when it picks the spike cells.
		/// </summary>
		SlotType[] obstaclesspike = {
			SlotType.Enemy,
			SlotType.Player,
			SlotType.Wall,
			SlotType.DestructibleObject,
			SlotType.Obstacle,
			SlotType.Half,
			SlotType.Entrance,
			SlotType.Lake,
			SlotType.Lava,
			SlotType.Pit,
		};

		protected IAnimManager _animManager;
		protected IProjectileFactory _projectileFactory;
		private LightingWaveManager _waveManager;

		protected Transform _moveTransform;
		IBlocker _blocker;

		/// <summary>
		/// One damage point is applied to each newly spawned spike. The three-point value is used
		/// when a spike lands on the player's next cell.
		/// </summary>
		DamageDetails _damageDetails = new DamageDetails(1, Group.Enemy, DamageType.Common, null, null, null);
		DamageDetails _damageDetailsIntstant = new DamageDetails(3, Group.Enemy, DamageType.Common, null, null, null);

		IBattleManager _battleManager;
		AIManager _aIManager;

		Vector2[] attackCells;
		/// <summary>
		/// The points chosen by the previous PrepareAttack are passed back to the AI manager on the
		/// next one.
		/// </summary>
		HashSet<Vector2Int> prevPositions;

		public virtual void Init(IBattleManager battleManager, Transform moveTransform)
		{
			_battleManager = battleManager;
			_animManager = moveTransform.GetComponentInChildren<IAnimManager>();
			_waveManager = moveTransform.GetComponentInChildren<LightingWaveManager>();
			_waveManager.Init(battleManager, moveTransform);
			_moveTransform = moveTransform;
			_blocker = battleManager.Blocker;

			_aIManager = GetComponentInParent<AIManager>();
		}

		public void Attack(IBattleCollider charCollider) { }

		public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
		{
			SetHighlight(false);

			_blocker.Block(Blocks.AnimationBlock);
			// The prepare trigger is reset before the attack plays, so a prepare trigger that was
			// set and never consumed does not fire later.
			_animManager.Animator.ResetTrigger("spikes_prepare");
			_animManager.Play(AnimTypes.attack, () =>
			{
				OnAttack(onAttackMoment);
			});
		}

		/// <summary>
		/// animation of spike trap elements
		/// </summary>
		private void AnimatePoints(Vector2[] targetPositions, Action onAttackMoment = null)
		{
			float duration = 0.2f;
			float stagger = 0.2f; // delay between animations
			// The lambdas below capture and share this counter, so it counts landings across all
			// spikes.
			int _completedAnimations = 0;

			for (int i = 0; i < targetPositions.Length; i++)
			{
				var idx = i;
				SpriteRenderer sr = renderers[idx];
				sr.gameObject.SetActive(true);
				var targetPos = targetPositions[idx];
				// Each spike starts 4 units above its cell and fully transparent. It fades in over
				// 0.05 s while it falls for 0.2 s. With a 0.2 s stagger, the spike at index 2
				// starts at 0.4 s and lands at 0.6 s.
				var startPos = new Vector3(targetPos.x, targetPos.y + 4, 0);
				sr.transform.position = startPos;
				Color color = sr.color;
				color.a = 0;
				sr.color = color;
				float delay = idx * stagger;
				Sequence s = DOTween.Sequence();
				s.PrependInterval(delay);
				s.Append(sr.DOFade(1, duration / 4).SetEase(Ease.Linear));
				s.Join(sr.transform.DOMove(targetPos, duration).SetEase(Ease.Linear));
				s.OnComplete(() =>
				{
					OnSpikeAnimEnd(idx);
					// The completion callback runs once, after the last spike lands. With an empty
					// cell array it never runs, so OnAttack's unblock would not happen.
					if (++_completedAnimations >= targetPositions.Length)
					{
						onAttackMoment?.Invoke();
					}
				});
			}
		}

		/// <summary>
		/// when elements of spiket move to the target
		/// </summary>
		private void OnSpikeAnimEnd(int idx)
		{
			renderers[idx].gameObject.SetActive(false);

			Vector2 point = attackCells[idx];
			// A landing counts as a player hit only when the cell sits exactly on the position the
			// player is moving to. Any other cell gets a spike instead.
			Vector2 nextPos = _battleManager.BattleGround.PlayerNextPos;
			// damage for player
			if (Mathf.Approximately(
				Vector2.Distance(point, nextPos),
				0f
				))
			{
				Singleton<EffectsManager>.Instance.CreateEffect(EffectType.stink, point);
				_battleManager.BattleGround.GetTileCharCollider(point).Hit(_damageDetailsIntstant);
			}
			else
			{
				Singleton<EffectsManager>.Instance.CreateEffect(EffectType.toxicSplash, point);
				CreateSpike(point);
			}
		}

		/// <summary>
		/// on attack aniamtion moment
		/// </summary>
		private void OnAttack(Action onAttackMoment = null)
		{
			AnimatePoints(attackCells, () =>
			{
				_blocker.Unblock(Blocks.AnimationBlock);
				onAttackMoment?.Invoke();
			});
		}

		/// <summary>
		/// creating spike
		/// </summary>
		/// <param name="point">positions</param>
		protected void CreateSpike(Vector2 point)
		{
			// The spike is parented to the battle transform and registered with the battle manager
			// as a monster, and then it immediately takes the one-point hit.
			GameObject go = Instantiate(_spikePrefab, point, Quaternion.identity, _battleManager.BattleGround.BattleTransform);
			IMonster mon = go.GetComponent<IMonster>();
			_battleManager.Register(mon);
			go.GetComponent<IDamageable>().GetHit(_damageDetails);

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
			// The AI manager receives the step counts {1, 2, 2}, the slot list and the previous
			// points. Its result is converted to world cells by adding the battle origin and
			// subtracting half a cell on each axis.
			var points = _aIManager.GetPointsInMultipleSteps(new int[] { 1, 2, 2 }, obstaclesspike, prevPositions);
			prevPositions = points.ToHashSet();
			attackCells = points
				.Select(point => (Vector2)_battleManager.BattleGround.BattleTransform.position + point - Vector2.one / 2)
				.ToArray();
			_animManager.Animator.SetTrigger("spikes_prepare");
			SetHighlight(true, attackCells);
		}
	}

}
