/*
 * Fires eight projectiles outward from a 2x2 body. Each row of the attack table pairs a starting
 * body cell with an outward direction, and Init sums each pair once into the list of first cells
 * hit, measured from the move transform. PrepareAttack plays the prepare animation and marks the
 * in-bounds cells among those first cells red. Attack removes the marker and holds the Attack
 * block during the attack animation. On the animation callback it spawns and moves one projectile
 * per row, then releases the block and invokes the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Projectiles;
using WELSANIA.Core;

namespace LordAmbermaze.Attackers
{
    public class OctopusFireAttackerMulti : MonoBehaviour, IAttacker
    {
        protected IAnimManager _animManager;
        protected IProjectileFactory _projectileFactory;

        private float _time = 0.1f;

        protected Transform _moveTransform;
        
        /// <summary>
        /// Column 0 is the body cell a shot leaves from ((0,0), (1,0), (1,-1), (0,-1), two rows
        /// each), and column 1 is its unit direction; each corner fires along its two outward
        /// directions.
        /// </summary>
        private Vector2[,] attackCells = new[,]
        {
            {new Vector2(0, 0), new Vector2(-1, 0)}, 
            {new Vector2(0, 0), new Vector2(0, 1)}, 
            {new Vector2(1, 0), new Vector2(0, 1)},
            {new Vector2(1, 0), new Vector2(1, 0)},
            {new Vector2(1, -1), new Vector2(1, 0)},
            {new Vector2(1, -1), new Vector2(0, -1)}, 
            {new Vector2(0, -1), new Vector2(-1, 0)},
            {new Vector2(0, -1), new Vector2(0, -1)}, 
        };

        /// <summary>
        /// Filled by InitAttackPoses with eight entries per Init call.
        /// </summary>
        private List<Vector2> attackCellList = new List<Vector2>();

        private ICollection<Vector2> attackCellPoses
        {
            get
            {
                // Positions are measured from the move transform, not this component's transform.
                return attackCellList.Select(direction=> direction + (Vector2)_moveTransform.position)
                                     .Where(pos =>
                                     {
                                         SlotType slotType = _battleManager.BattleGround.GetTileData(pos).slotType;
                                         var collideSlotType = _battleManager.BattleGround.CheckNextMovePos(pos);
                                         // Only the tile's own slot type decides whether a cell is
                                         // marked.
                                         if (!targetSlots.Contains(slotType))
                                             return false;
                                         return true;
                                     }).ToList();
            }
        }

        private IBlocker _blocker;
        private IBattleManager _battleManager;
        [SerializeField] private SlotType[] targetSlots;

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _battleManager = battleManager;
            _projectileFactory = moveTransform.GetComponentInChildren<IProjectileFactory>();
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _projectileFactory.Init(battleManager, moveTransform);
            _moveTransform = moveTransform;
            _blocker = battleManager.Blocker;
            
            InitAttackPoses();
        }

        private void InitAttackPoses()
        {
            var len = attackCells.GetLength(0);
            for (int i = 0; i < len; i++)
            {
                var cellFirsts = attackCells[i, 0];
                var cellSeconds = attackCells[i, 1];
                
                // Example: row 3 is (1,0)+(0,1), giving (1,1), the cell above the body's top-right
                // cell; the eight sums form the same ring OctopusAttacker uses.
                attackCellList.Add(cellFirsts + cellSeconds);
            }
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            SetHighlight(false);
            _blocker.Block(Blocks.Attack);
            _animManager.Play(AnimTypes.attack, () =>
            {
                // Projectiles are created only at the animation callback, in table order, before
                // the block is released.
                for (int i = 0; i < attackCells.GetLength(0); i++)
                {
                    var cellFirsts = attackCells[i, 0];
                    var cellSeconds = attackCells[i, 1];
                    AttackDirection(cellFirsts, cellSeconds);
                }
                // The caller's callback runs after every projectile has been told to move.
                _blocker.Unblock(Blocks.Attack);
                onAttackMoment?.Invoke();
            } );
        }

        public void SetHighlight(bool active)
        {
            if (active)
            {
                // The marker is keyed by this object's instance ID, so removing it affects only
                // this attacker's cells.
                CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), attackCellPoses, CellHighlightType.Red);
                return;
            }
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        private void OnDisable()
        {
            SetHighlight(false);
        }

        public void PrepareAttack()
        {
            _animManager.Play(AnimTypes.prepare);
            SetHighlight(true);
        }

        protected virtual void AttackDirection(Vector2 delta, Vector2 fireVector)
        {
            // The factory gets the direction first and the body-cell offset second, which is the
            // reverse of this method's own parameter order.
            _projectileFactory.CreateProjectile(fireVector, delta)
                              .GetComponent<IProjectile>().MakeMove();
        }
    }
}
