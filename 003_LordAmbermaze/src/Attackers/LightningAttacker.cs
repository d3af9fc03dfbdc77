/*
 * Deals an instant electric hit around the owner's position. The hit reaches every offset from the
 * configured fire directions plus the extra cells. Init gathers effect, sound and destructible
 * components and builds the damage details from the current amount, group and type. When an attack
 * fires, it hits each character collider and explosive on those cells. For cells more than one
 * step away, it first checks that the first step along the same line holds a target slot type now
 * and on the next move. Then it plays the pooled effect and sound, and by default destroys the
 * owner. PrepareAttack and ClearPrepareAttack manage the red cell blink.
 */
using DG.Tweening;

using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Sounds;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using WELSANIA.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using System.Collections;
using LordAmbermaze.Player.ActiveEffects;

namespace LordAmbermaze.Attackers
{
	public class LightningAttacker : MonoBehaviour, IAttacker, IPrepareAttack, IClearPreparation
	{
		[SerializeField]
		protected int _damageAmount = 1;
		[SerializeField] private bool _destroyOnAttack = true;
		[SerializeField] protected Group _attackGroup;
		protected DamageType _damageType = DamageType.Electricity;
		/// <summary>
		/// These offsets are relative to this object's position. They are added after the
		/// fire-direction offsets.
		/// </summary>
		[SerializeField] protected Vector2[] _additionalAttackCells;
		[SerializeField] protected GameObject _hiddenInCheck;

		/// <summary>
		/// The default targets are empty cells and the player. Awake builds a second list that also
		/// allows Enemy, which is used for the current-tile check.
		/// </summary>
		[SerializeField] private SlotType[] targetSlots = new SlotType[] { SlotType.Empty, SlotType.Player };

		private Transform _moveTransform;

		protected IPooledEffect PooledEffect;
		protected ISound _sound;

		IDestructible destructible;

		private IBattleGround _battleGround;
		private Action _onAttackMoment;

		protected CharEffectsManager _charEffectsManager;
		IBattleManager _battleManager;

		private protected DamageDetails _damageDetails;

		[SerializeField]
		protected WELSANIA.Core.EMoveDirection[] _fireDirections;

		protected IEnumerable<Vector2> _attackCells;

		private SlotType[] battleTargetSlots;

		protected virtual void Awake()
		{
			// This is a deferred LINQ query, so it is re-evaluated each time the cells are
			// enumerated.
			_attackCells = _fireDirections.Select(direction => Utils.DirectionToVector(direction)).Concat(_additionalAttackCells);
			var list = targetSlots.ToList();
			list.Add(SlotType.Enemy);
			battleTargetSlots = list.ToArray();
		}
		protected virtual DamageDetails GetDamageDetails()
		{
			return _damageDetails;
		}
		protected virtual void SetDamage(IBattleCollider battleCollider)
		{
			// The damage type is read only here, so SetDamageType affects attacks only if
			// SetDamage runs afterwards.
			_damageDetails = new DamageDetails(_damageAmount, _attackGroup, _damageType, null, null, null);
		}

		public void Attack(Action onAttackMoment = null)
		{
			IEnumerable<IBattleCollider> attackedColliders = GetAttackedColliders();
			DoDamage(attackedColliders);
		}

		private bool CheckFireVector(Vector2 fireVector)
		{
			Vector2 attackPoint = (Vector2)transform.position + fireVector;
			var currentSlotType = _battleGround.GetTileData(attackPoint).slotType;
			var nextSlotType = _battleGround.CheckNextMovePos(attackPoint);
			// Both conditions must hold. The step cell's current slot may also be an enemy, but
			// the slot it will have after the next move must be one of targetSlots.
			bool hasPlayerOnCurPos = battleTargetSlots.Contains(currentSlotType);
			bool hasPlayerOnNextPos = targetSlots.Contains(nextSlotType);

			return hasPlayerOnCurPos && hasPlayerOnNextPos;
		}

		protected IEnumerable<IBattleCollider> GetAttackedColliders()
		{
			// The set keeps a collider found on several attacked cells from being hit twice.
			HashSet<IBattleCollider> attackedColliders = new HashSet<IBattleCollider>();
			foreach (Vector2 attackVector in _attackCells)
			{
				IBattleCollider col = _battleManager.BattleGround.GetTileCharCollider((Vector2)transform.position + attackVector);
				if (col != null)
				{
					// The offset is divided by its larger absolute component to get the first step
					// along its line. For (2, 0), k is 2 and the step is (1, 0), so that cell must
					// pass CheckFireVector. For (1, 1), the step equals the offset and the hit is
					// unconditional.
					float k = Mathf.Max(Mathf.Abs(attackVector.y), Mathf.Abs(attackVector.x));
					Vector2 fireVector = attackVector / k;
					if (attackVector == fireVector || CheckFireVector(fireVector))
					{
						attackedColliders.Add(col);
					}
				}
			}
			return attackedColliders;
		}
		private IEnumerable<IExplosive> GetExplosives()
		{
			HashSet<IExplosive> attackedColliders = new HashSet<IExplosive>();
			// When _hiddenInCheck is assigned, the parent object is switched off while the
			// explosive cells are scanned, and switched back on before returning.
			if (_hiddenInCheck != null)
			{
				transform.parent.gameObject.SetActive(false);
			}
			foreach (Vector2 attackVector in _attackCells)
			{
				IExplosive col = _battleManager.BattleGround.CheckComponent<IExplosive>((Vector2)transform.position + attackVector);
				if (col != null)
				{
					// A zero offset is accepted without the line check.
					if (attackVector != Vector2.zero)
					{
						float k = Mathf.Max(Mathf.Abs(attackVector.y), Mathf.Abs(attackVector.x));
						Vector2 fireVector = attackVector / k;
						if (attackVector != fireVector && !CheckFireVector(fireVector))
						{
							continue;
						}
					}

					attackedColliders.Add(col);
				}
			}
			if (_hiddenInCheck != null)
			{
				transform.parent.gameObject.SetActive(true);
			}
			return attackedColliders;
		}

		protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
		{
			// Each hit takes its details from the virtual GetDamageDetails, so subclasses can
			// change the damage. Null entries are skipped.
			foreach (IBattleCollider bullet in attackedColliders)
			{
				bullet?.Hit(GetDamageDetails());
			}
		}
		protected void DoDamage(IEnumerable<IExplosive> explosives)
		{
			foreach (IExplosive bullet in explosives)
			{
				bullet?.Hit(GetDamageDetails());
			}
		}

		public void SetDamageType(DamageType damageType)
		{
			_damageType = damageType;
		}

		public virtual void Init(IBattleManager battleManager, Transform moveTransform)
		{
			PooledEffect = GetComponent<IPooledEffect>();
			_sound = GetComponent<ISound>();
			destructible = moveTransform.GetComponent<IDestructible>();
			_charEffectsManager = moveTransform.GetComponent<CharEffectsManager>();
			_battleManager = battleManager;
			_battleGround = battleManager.BattleGround;
			_moveTransform = moveTransform;
			IBattleCollider col = _moveTransform.GetComponentInChildren<IBattleCollider>();
			// Damage details are built once here from the serialized amount and group.
			SetDamage(col);
		}

		public void Attack(IBattleCollider charCollider) { }

		public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
		{
			// Characters are hit before explosives. The effect and sound play next, and
			// destruction comes last.
			IEnumerable<IBattleCollider> attackedColliders = GetAttackedColliders();
			DoDamage(attackedColliders);
			IEnumerable<IExplosive> explosives = GetExplosives();
			DoDamage(explosives);
			CreateEffect();

			if (_destroyOnAttack)
			{
				Destruction();
			}
		}

		private void CreateEffect()
		{
			PooledEffect?.Execute();
			_sound?.Play();
		}

		private void Destruction()
		{
			destructible?.MakeDestroy();
			// Destruction requires a Monster_UUID component on the move transform, and records the
			// kill before the owner is deactivated.
			_moveTransform.GetComponent<Monster_UUID>().SaveKill();
			_moveTransform.gameObject.SetActive(false);
		}

		public void PrepareAttack()
		{
			// The highlighted cells are computed from the position at prepare time, while the
			// attack uses the position at attack time.
			CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), _attackCells.Select(cell => (Vector2)transform.position + cell).ToList(), CellHighlightType.Red);
		}

		private void OnDestroy()
		{
			// The blink set is keyed by instance ID, so destroying this component removes only its
			// own highlights.
			ClearCells();
		}

		private void ClearCells()
		{
			CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
		}

		public void ClearPrepareAttack()
		{
			ClearCells();
		}
	}
}
