/*
 * Area attack that strikes the cells at fixed offsets from the attacker. Init gathers the effect,
 * sound and mover, and builds the damage record with the mover's collider as its source. Attack
 * hits the chosen colliders, then plays the effect, runs the callback and plays the sound. An
 * offset farther than one cell counts only if the adjacent cell toward it passes CheckFireVector.
 * PrepareAttack and ClearPrepareAttack show and remove the red blink on the offset cells, and
 * OnDestroy also removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Sounds;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    /// <summary>
    /// Area attack on the cells at _fireDirections from this object. Adjacent cells are always hit;
    /// a farther cell only when the adjacent cell toward it holds a target now and next move.
    /// </summary>
    public class BombAttacker : MonoBehaviour, IAttacker, IPrepareAttack, IClearPreparation
    {
        [SerializeField] protected int _damageAmount = 1;
        [SerializeField] protected Group _attackGroup;
        [SerializeField] protected DamageType _damageType = DamageType.Common;
        [SerializeField] protected EMoveDirection[] _fireDirections = new EMoveDirection[0];
        /// <summary>
        /// These are the slots the adjacent cell may hold on the next move for a farther cell to be
        /// struck.
        /// </summary>
        [SerializeField] private SlotType[] targetSlots = { SlotType.Empty, SlotType.Player };

        protected IEnumerable<Vector2> _attackCells;
        protected IPooledEffect PooledEffect;
        protected ISound _sound;
        protected CharEffectsManager _charEffectsManager;
        protected Transform _moveTransform;
        private protected DamageDetails _damageDetails;

        private IBattleManager _battleManager;
        private SlotType[] battleTargetSlots;

        protected IBattleManager BattleManager => _battleManager;
        protected SlotType[] TargetSlots => targetSlots;

        protected virtual void Awake()
        {
            _attackCells = _fireDirections.Select(direction => Utils.DirectionToVector(direction)).ToList();
            // A cell held by an enemy now is accepted in the current-slot check, but not in the
            // next-move check.
            battleTargetSlots = targetSlots.Append(SlotType.Enemy).ToArray();
        }

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            PooledEffect = GetComponent<IPooledEffect>();
            _sound = GetComponent<ISound>();
            _charEffectsManager = moveTransform.GetComponent<CharEffectsManager>();
            _battleManager = battleManager;
            _moveTransform = moveTransform;
            SetDamage(moveTransform.GetComponentInChildren<IBattleCollider>());
        }

        protected virtual void SetDamage(IBattleCollider battleCollider)
        {
            // The group comes from _attackGroup, and the source is the mover's collider.
            _damageDetails = new DamageDetails(_damageAmount, _attackGroup, _damageType, null, battleCollider, null);
        }

        protected virtual DamageDetails GetDamageDetails()
        {
            return _damageDetails;
        }

        /// <summary>
        /// This changes only the field; the damage record made in SetDamage keeps the old type
        /// until SetDamage runs again.
        /// </summary>
        public void SetDamageType(DamageType damageType)
        {
            _damageType = damageType;
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        /// <summary>
        /// Damage first, then the effect, the callback and the sound.
        /// </summary>
        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            DoDamage(GetAttackedColliders());
            PooledEffect?.Execute();
            onAttackMoment?.Invoke();
            _sound?.Play();
        }

        private bool CheckFireVector(Vector2 fireVector)
        {
            // Positions are taken from this object's transform, not from _moveTransform.
            Vector2 attackPoint = (Vector2)transform.position + fireVector;
            var currentSlotType = _battleManager.BattleGround.GetTileData(attackPoint).slotType;
            var nextSlotType = _battleManager.BattleGround.CheckNextMovePos(attackPoint);
            // Example: offset (2, 0) checks (1, 0). That cell must hold Empty, Player or Enemy
            // now, and be Empty or Player on the next move.
            return battleTargetSlots.Contains(currentSlotType) && targetSlots.Contains(nextSlotType);
        }

        protected virtual IEnumerable<IBattleCollider> GetAttackedColliders()
        {
            // The set makes a collider found on several offsets take the hit only once.
            HashSet<IBattleCollider> attackedColliders = new HashSet<IBattleCollider>();
            foreach (Vector2 attackVector in _attackCells)
            {
                IBattleCollider col = _battleManager.BattleGround.GetTileCharCollider((Vector2)transform.position + attackVector);
                // A cell with no collider is skipped before any check.
                if (col == null)
                    continue;
                // (2, 0) gives the unit step (1, 0); a zero offset is the attacker's own cell.
                float k = Mathf.Max(Mathf.Abs(attackVector.y), Mathf.Abs(attackVector.x));
                // Diagonal offsets such as (1, 1) also give k = 1, so they are struck with no
                // check. An offset of (2, 2) checks (1, 1).
                if (k <= 1 || CheckFireVector(attackVector / k))
                    attackedColliders.Add(col);
            }
            return attackedColliders;
        }

        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (IBattleCollider attackedCollider in attackedColliders)
            {
                // GetDamageDetails is called for each collider, so a subclass can give different
                // damage per hit.
                attackedCollider?.Hit(GetDamageDetails());
            }
        }

        /// <summary>
        /// Blinks the cells that the attack will hit, taken from where the attacker stands now.
        /// </summary>
        public void PrepareAttack()
        {
            // The blink is keyed by this component's instance ID, so ClearPrepareAttack and
            // OnDestroy remove only this attacker's cells.
            CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(),
                _attackCells.Select(cell => (Vector2)transform.position + cell).ToList(), CellHighlightType.Red);
        }

        public void ClearPrepareAttack()
        {
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        private void OnDestroy()
        {
            CellHighlightManager.Instance?.RemovePermanentBlinkCells(GetInstanceID());
        }
    }
}
