/*
 * A bomb-style attacker that strikes at once, with no animation wait. Init runs the base setup and
 * then builds the attack offsets from the inherited fire directions. PrepareAttack stores a custom
 * offset and marks one red blinking cell at the attacker's position plus that offset. Attack plays
 * a sound, gathers hit colliders through the base class, removes the marker, deals damage, runs
 * the pooled effect and calls the callback. The marker is registered under this object's instance
 * ID, so removing it leaves other attackers' highlights alone, and it is removed on disable and on
 * death.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class MushroomAttacker : BombAttacker, IHaveOnDeathEvent
    {
        private IBattleManager _battleManager;
        [SerializeField] private SlotType[] targetSlots;

        private Vector2 _customDirection;
        private IAnimManager _animManager;
        private IBlocker _blocker;
        
        private ICollection<Vector2> attackCells
        {
            get
            {
                // Each offset is moved by both the position and the stored custom offset; example:
                // offset (1,0), position (2,3), custom (0,1) gives (3,4).
                return _attackCells.Select(direction => (direction + (Vector2)transform.position) + _customDirection)
                                   .Where(pos =>
                                   {
                                       SlotType slotType = _battleManager.BattleGround.GetTileData(pos).slotType;
                                       var collideSlotType = _battleManager.BattleGround.CheckNextMovePos(pos);
                                       // Only the tile's own slot type decides whether a position
                                       // is kept.
                                       if (!targetSlots.Contains(slotType))
                                           return false;
                                       return true;
                                   }).ToList();
            }
        }

        public override void Init(IBattleManager battleManager, Transform moveTransform)
        {
            base.Init(battleManager, moveTransform);
            // Overwrites the base attack cells with offsets built from the fire directions.
            _attackCells = _fireDirections.Select(direction=> Utils.DirectionToVector(direction));
            _battleManager = battleManager;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _blocker = battleManager.Blocker;
        }

        protected override void SetDamage(IBattleCollider battleCollider)
        {
            // Damage is aimed at Group.Ally and carries the collider passed in, unlike
            // OctopusAttacker, which passes none.
            _damageDetails = new DamageDetails(_damageAmount,_attackGroup, _damageType, 
                new Group[] { Group.Ally }, battleCollider);
        }
        
        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            SoundManager.PlaySound(SoundType.attack_mushroom);
            // Targets are collected before the marker is cleared and damage is applied.
            var colliders = GetAttackedColliders();
            SetHighlight(false);
            DoDamage(colliders);
	        PooledEffect?.Execute();
            onAttackMoment?.Invoke();
        }

        public void PrepareAttack(Vector2 customDirection)
        {
            _customDirection = customDirection;
            SetHighlight(true);
        }

        private void SetHighlight(bool active)
        {
            if (active)
            {
                // Only the single cell at position plus custom offset is marked, not the whole
                // attack pattern.
                CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), new[] { (Vector2)transform.position + _customDirection }, CellHighlightType.Red);
                return;
            }
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        private void OnDisable()
        {
            SetHighlight(false);
        }
        
        public void OnDeathEvent()
        {
            SetHighlight(false);
        }
    }
}
