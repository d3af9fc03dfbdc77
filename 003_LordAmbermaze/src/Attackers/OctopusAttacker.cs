/*
 * A bomb-style attacker that hits the ring of cells around a 2x2 body. Awake sets eight fixed
 * offsets, and Init keeps the battle manager, the animator under the move transform and the
 * blocker. PrepareAttack marks the in-bounds ring cells red under this object's instance ID.
 * Attack removes the marker, holds the Attack block while the animation plays, and on its callback
 * releases the block and runs AttackMoment, which gathers colliders, deals damage and plays the
 * pooled effect. Subclasses can change the animation through attackAnim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Projectiles;

namespace LordAmbermaze.Attackers
{
    public class OctopusAttacker : BombAttacker, IPrepareAttack
    {
        protected IAnimManager _animManager;
        protected IBlocker _blocker;
        protected IBattleManager _battleManager;

        /// <summary>
        /// Overridable so a subclass can play a different animation for the same attack.
        /// </summary>
        protected virtual AnimTypes attackAnim => AnimTypes.attack;
        
        private ICollection<Vector2> attackCells
        {
            get
            {
                // Offsets become world cells, and a cell is kept only when its tile slot type is
                // in the inherited TargetSlots.
                return _attackCells.Select(direction=> direction + (Vector2)transform.position)
                                   .Where(pos =>
                                   {
                                       SlotType slotType = _battleManager.BattleGround.GetTileData(pos).slotType;
                                       var collideSlotType = _battleManager.BattleGround.CheckNextMovePos(pos);
                                       if (!TargetSlots.Contains(slotType))
                                           return false;
                                       return true;
                                   }).ToList();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Set after base.Awake. These eight offsets are the cells that touch, edge to edge,
            // the 2x2 square made of the position and the cells to its right, below and
            // below-right. Example: (2,0) is right of (1,0), and (0,-2) is below (0,-1).
            _attackCells = new []
            {
                new Vector2(-1, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 0), new Vector2(2, -1), 
                new Vector2(1, -2), new Vector2(0, -2), new Vector2(-1, -1)
            };
        }
        public override void Init(IBattleManager battleManager, Transform moveTransform)
        {
            base.Init(battleManager, moveTransform);
            _battleManager = battleManager;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _blocker = battleManager.Blocker;
        }

        protected override void SetDamage(IBattleCollider battleCollider)
        {
            // Damage is aimed at Group.Ally with no collider passed.
            _damageDetails = new DamageDetails(_damageAmount,_attackGroup, _damageType, 
                new Group[] { Group.Ally });
        }
        
        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            _blocker.Block(Blocks.Attack);
            SetHighlight(false);
            // The block lasts until the animation callback, and damage happens only there, after
            // the unblock.
            _animManager.Play(attackAnim, () =>
            {
                _blocker.Unblock(Blocks.Attack);
                AttackMoment();
            });
        }

        public void AttackMoment()
        {
            var characters = GetAttackedColliders();
            DoDamage(characters);
            PooledEffect?.Execute();
        }

        public void PrepareAttack()
        {
            SetHighlight(true);
        }

        public void SetHighlight(bool active)
        {
            if (active)
            {
                // The highlighted set is rebuilt from the current position each time this runs.
                CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), attackCells, CellHighlightType.Red);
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
