/*
 * Runs the player's bow skill: once activated it lets the player aim in four directions,
 * highlights the arrow's path, and on confirmation plays a fire animation that launches a pooled
 * arrow tweened to the first blocking cell. Activate takes an Intercept block and stores a
 * deactivate callback; MakeUpdate polls input each frame; UseSkill resolves the targets and
 * damages the target when the arrow lands. CalcHighlightCells sets the destination point and
 * distance that aiming, highlighting, target lookup and flight time all share, so it must run
 * before a shot. OnDisable cleans up an arrow still in flight and the blocks it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Misc;
using LordAmbermaze.Physics;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.State;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
	// Приостановка и возобновление действия скилла сильно осложнит отработку
	// скилла.
	// Не могу придумать решения. Оставим как есть
	public class BowStrikeSkillAction : MonoBehaviour, ISkillAction
	{
		[SerializeField] private bool tutor;
		[SerializeField] private Sprite _sprite;

		public Sprite Sprite => _sprite;
		public int Id => 11;
		public SkillType SkillType => SkillType.Bow;

		public void Init(Transform moveTransform)
		{
			_transform = moveTransform;
			instanceId = GetInstanceID();
			_activeEffectsManager = GameMaster.PlayerSystem.ActiveEffectsManager;
			_animManager = moveTransform.GetComponentInChildren<IAnimManager>();
			_battleGround = moveTransform.GetComponentInParent<IBattleGround>();
			_battleManager = moveTransform.GetComponentInParent<IBattleManager>();
			_blocker = moveTransform.GetComponentInParent<IBlocker>();
			_playerInput = moveTransform.GetComponentInChildren<IPlayerInput>();
			_damageDetails = new DamageDetails(1f, Group.Ally, DamageType.Arrow, null, null, transform, false);
		}

		public void ClickDetected()
		{
			Deactivate();
		}

		/// <summary>
		/// Input is ignored while the skill is inactive or while a shot is playing. Left wins over
		/// right, up and down if several are held, and the shot is checked after the direction, so
		/// a turn and a shot in one frame fire in the new direction.
		/// </summary>
		public void MakeUpdate()
		{
			if (!_active || _skillUseAction)
				return;

			if (_playerInput.Left)
			{
				SetSkillDirection(Vector2Int.left);
			}
			else if (_playerInput.Right)
			{
				SetSkillDirection(Vector2Int.right);
			}
			else if (_playerInput.Up)
			{
				SetSkillDirection(Vector2Int.up);
			}
			else if (_playerInput.Down)
			{
				SetSkillDirection(Vector2Int.down);
			}

			if (_playerInput.ActivateSkill)
				UseSkill();
			if (_playerInput.Back)
				Deactivate();
		}

		private void UseSkill()
		{
			// Outside the tutorial, at least one arrow is required, but the arrow is spent only
			// inside the animation callback.
			if (!tutor)
			{
				if (PlayerState.CurrentArrows < 1)
				{
					return;
				}
			}
				
			_onSkillActivate?.Invoke();
			_animManager.Turn(_skillUseDirection);
			// Setting this first makes MakeUpdate ignore aim, fire and back input until the arrow
			// lands.
			_skillUseAction = true;
			_animManager.Play(AnimTypes.bow_fire, () =>
			{
				if (!tutor)
					PlayerState.TrySpendArrows(1);
				(new Reward(StorageType.PlayerSave, "P::arrows_shot", 1f)).Claim();
				var arrow = ProjectilesManager.Instance.CreateProjectile(_projectileType, transform.position, null);
				var proj= arrow.GetComponent<PooledProjectile>();
				var graph = arrow.GetComponent<ProjectileGraphic>();
				graph.SetDirection(_skillUseDirection);
				_blocker.Block(Blocks.Skill);

				// Targets are resolved at launch from the cell chosen while aiming, so the hit
				// goes to whatever stood there at that moment, not at impact.
				var opponentCollider = GetAttackedCollider();
				var arrowCollider = GetArrowCollider();
				_lastArrow = arrow;

				// Flight time grows with the path: with a distance of 5 cells it is 0.03 * 5 =
				// 0.15 seconds.
				arrow.transform.DOMove(_destinationPoint, _shotTime * _distance)
					.SetEase(Ease.Linear)
					.OnComplete(() =>
					{
						// A null here means OnDisable already returned the arrow to the pool and
						// released the block.
						if (_lastArrow == null)
							return;

						// Unblocks the Skill block taken at launch; after the early return above,
						// OnDisable has released it.
						_blocker.Unblock(Blocks.Skill);

						DoDamage(opponentCollider);
						arrowCollider?.Collide(null);
						proj.OnFinish();
						// ForceDeactivate runs the stored callback before Deactivate clears it.
						ForceDeactivate();
						SoundManager.PlaySound(SoundType.arrow);
						EffectsManager.Instance.CreateEffect(EffectType.dust_puff, _destinationPoint);
						_skillUseAction=false;
						_lastArrow = null;
					});
				_animManager.SetParameter(AnimParam.bow, false);
				EventManager.TriggerEvent(EventList.SkillActivation);
			});
		}

		/// <summary>
		/// Returns null when no ArrowTarget sits on the destination cell.
		/// </summary>
		private IForceKillProjectile GetArrowCollider()
		{
			var arrowCheck = _battleManager.BattleGround.CheckComponent<ArrowTarget>(_destinationPoint);
			if (arrowCheck == null)
				return null;

			var forceCollider = arrowCheck.GetComponent<IForceKillProjectile>();
			return forceCollider;
		}

		private GameObject _lastArrow;

		/// <summary>
		/// If an arrow is in flight its tween completion will bail out, so the arrow is finished,
		/// the Skill block released and the skill reset here instead.
		/// </summary>
		private void OnDisable()
		{
			if (_lastArrow)
			{
				_lastArrow.GetComponent<PooledProjectile>().OnFinish();
				_lastArrow = null;
				// The tween's completion no longer runs, so what it would release is released here.
				_blocker.Unblock(Blocks.Skill);
				_skillUseAction = false;
				Deactivate();
			}

			SetHighlight(false);
		}


		private IBattleGround _battleGround;
		private IBattleManager _battleManager;
		private IPlayerInput _playerInput;
		private IAnimManager _animManager;
		private IBlocker _blocker;

		private DamageDetails _damageDetails;
		private Transform _transform;
		private Vector2 _destinationPoint;
		private bool _active;
		private bool _skillUseAction;
		private Action _callback;
		private Action _onSkillActivate;
		private int instanceId;
		/// <summary>
		/// Tile slot types that stop the arrow and become its destination.
		/// </summary>
		protected SlotType[] arrowObstacles =
		{
			SlotType.DestructibleObject,
			SlotType.Wall,
			SlotType.Obstacle,
			SlotType.Enemy,
			SlotType.Entrance
		};

		/// <summary>
		/// Seconds of flight per cell travelled.
		/// </summary>
		private float _shotTime = 0.03f;

		/// <summary>
		/// The skill is available only while the BowStrike counter in the player save is above
		/// zero.
		/// </summary>
		private Condition _availableBaseCondition = new(StorageType.PlayerSave, CommonCounters.BowStrike, 0, comparators.Greater);
		private int _distance;
		private Vector2Int _skillUseDirection = Vector2Int.right;
		private ICollection<Vector2> _highlighCells = new List<Vector2>();
		[SerializeField] private ProjectileType _projectileType;
		private Vector2 AttackPosition => (Vector2)_transform.position + _skillUseDirection;
		private Material _prevMaterial;
		private ActiveEffectsManager _activeEffectsManager;

		/// <summary>
		/// Base damage is 1 plus any positive BowDamage sum, plus 2 on a crit; with a BowDamage sum
		/// of 1 and a crit the hit deals 4.
		/// </summary>
		private void DoDamage(IBattleCollider attackedCollider)
		{
			float currDmg = 1f;
			float bowDmg = _activeEffectsManager.UseSumEffect(ActiveEffectType.BowDamage);
			if (bowDmg > 0)
			{
				currDmg += bowDmg;
			}

			float crit = 20;
			var critEffect = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.ArrowCrit);
			if (critEffect > 0)
			{
				// A crit is forced once the ArrowCrit counter exceeds 100 / 20 = 5, otherwise it
				// comes from a 20% roll; each miss adds 1 to the counter, so, starting from 0, the
				// sixth miss in a row sets it to 6 and the next shot crits.
				var compar = new Condition(StorageType.PlayerSave, CommonCounters.ArrowCrit, 100 / crit, comparators.Greater);
				if (compar.Test() || Utils.CheckRandomChance(crit / 100))
				{
					EventManager.TriggerEvent(EventList.Spy);
					currDmg += 2;
					new Price(StorageType.PlayerSave, CommonCounters.ArrowCrit, 100).Spend();
				}
				else
				{
					new Reward(StorageType.PlayerSave, CommonCounters.ArrowCrit, 1).Claim();
				}
			}

			var damageDetails = new DamageDetails(currDmg, Group.Ally, DamageType.Arrow, null, null, transform, false);

			if (attackedCollider != null)
				attackedCollider.Hit(damageDetails);

			// A stun debuff built from the stun effect sum is added only when that sum is positive
			// and a target was hit.
			float stunEffect = _activeEffectsManager.UseSumEffect(ActiveEffectType.Stun);
			if (stunEffect > 0)
			{
				DebuffDetails debuffData = new DebuffDetails(CharacterDebuffType.Stun, 1, stunEffect);
				if (attackedCollider != null)
					attackedCollider.AddDebuff(debuffData);
			}
		}

		private IBattleCollider GetAttackedCollider()
		{
			var attackedCollider = _battleManager.BattleGround.GetTileCharCollider(_destinationPoint);
			return attackedCollider;
		}

		private void SetSkillDirection(Vector2Int direction)
		{
			_skillUseDirection = direction;
			_animManager.SetParameter(AnimParam.y, _skillUseDirection.y);
			_animManager.SetParameter(AnimParam.x, _skillUseDirection.x);
			_animManager.Turn(_skillUseDirection);

			UpdateSkillArea();
		}

		/// <summary>
		/// Recomputes the path, replaces this instance's green cells and moves the outline to
		/// whatever stands on the new destination.
		/// </summary>
		private void UpdateSkillArea()
		{
			CalcHighlightCells(_skillUseDirection);
			SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
			SingletonOne<CellHighlightManager>.Instance.SetCellsColor(instanceId,_highlighCells,CellHighlightType.Green);
			UpdateHighlight();
		}

		/// <summary>
		/// The old outline is cleared before any lookup, so pointing at an empty cell leaves
		/// nothing outlined.
		/// </summary>
		private void UpdateHighlight()
		{
			var collider = _battleGround.CheckComponent<BattleCollider>(_destinationPoint);
			ClearHighlight();
			if (collider != null)
			{
				// Looks for the sprite next to the collider under its parent: first under an
				// AnimationManager, then under any Animator; with neither nothing is outlined.
				Transform parentTransform = collider.transform.parent;
				var animationManager = parentTransform.GetComponentInChildren<AnimationManager>();
				Transform animManager = animationManager?.transform;
				if (animationManager == null)
				{
					var animator = parentTransform.GetComponentInChildren<Animator>();
					if (animator == null)
						return;

					animManager = animator.transform;
				}

				SpriteRenderer sprRenderer = animManager.GetComponent<SpriteRenderer>();

				if (sprRenderer == null)
				{
					sprRenderer = animManager.GetComponentInChildren<SpriteRenderer>();
				}
				// Unity's Renderer.material returns this renderer's own material instance, so only
				// this target's outline changes.
				_prevMaterial = sprRenderer.material;
				if (_prevMaterial.HasFloat("_OutlineAlpha"))
				{
					_prevMaterial.SetFloat("_OutlineAlpha", 1);
				}
			}
		}

		/// <summary>
		/// _prevMaterial is kept after clearing, so calling this again only sets alpha 0 once more.
		/// </summary>
		private void ClearHighlight()
		{
			if (_prevMaterial != null)
			{
				if(_prevMaterial.HasFloat("_OutlineAlpha"))
					_prevMaterial.SetFloat("_OutlineAlpha", 0);
			}
		}

		public void Activate(Action deactivate, Action onSkillActivate)
		{
			_onSkillActivate = onSkillActivate;
			// A zero last direction keeps the previous aim, which starts as right.
			if (_animManager.GetLastDirection != Vector2.zero)
			{
				_skillUseDirection = _animManager.GetLastDirection;
			}

			_animManager.SetParameter(AnimParam.y, _skillUseDirection.y);
			_animManager.SetParameter(AnimParam.x, _skillUseDirection.x);

			_callback = deactivate;
			_animManager.SetParameter(AnimParam.bow, true);
			// Intercept stays blocked until Deactivate.
			_blocker.Block(Blocks.Intercept);
			_active = true;
			UpdateSkillArea();
		}

		/// <summary>
		/// Steps one cell at a time from this object's position, up to 19 steps. The first cell
		/// that is an obstacle slot, holds an ArrowTarget or is step 19 becomes the destination and
		/// is not highlighted. With a wall 4 cells away, cells 1 to 3 are highlighted, the
		/// destination is step 4 and the distance is 4.
		/// </summary>
		protected void CalcHighlightCells(Vector2 direction)
		{
			_highlighCells.Clear();
			Vector2 pos = transform.position;
			for (var i = 1; i < 20; i++)
			{
				pos += direction;
				TileData tileData = _battleManager.BattleGround.GetTileData(pos);
				var arrowTarget = _battleManager.BattleGround.CheckComponent<ArrowTarget>(pos);
				if (arrowObstacles.Contains(tileData.slotType)
				    || i == 19
				    || arrowTarget)
				{
					_destinationPoint = pos;
					_distance = i;
					return;
				}

				_highlighCells.Add(pos);
			}
		}

		private void SetHighlight(bool active)
		{
			// Does nothing while this GameObject itself is inactive.
			if (!gameObject.activeSelf)
			{
				return;
			}
			if (active)
			{
				CalcHighlightCells(_skillUseDirection);
				SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
				SingletonOne<CellHighlightManager>.Instance.SetCellsColor(instanceId,_highlighCells,CellHighlightType.Green);
			}
			else
			{
				SingletonOne<CellHighlightManager>.Instance.RemoveHighlightCells(GetInstanceID());
			}
		}

		public void OnDeathEvent()
		{
			SetHighlight(false);
		}

		public bool IsAvailable()
		{
			return _availableBaseCondition.Test();
		}

		private void ForceDeactivate()
		{
			_callback?.Invoke();
			Deactivate();
		}

		/// <summary>
		/// Also reached from the Back input and from ClickDetected, in which case the stored
		/// callback is dropped without being invoked.
		/// </summary>
		public void Deactivate()
		{
			_callback = null;
			_blocker.Unblock(Blocks.Intercept);
			_active = false;
			_animManager.SetParameter(AnimParam.bow, false);
			SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
			ClearHighlight();
		}
	}
}
