/*
 * Launches up to twelve lightning waves from cells around the owner after a jump animation. Each
 * row of attackHighlightCells pairs a start offset with a fire direction. Init caches the battle
 * manager and wave manager and sums each pair into the list of cells to highlight. PrepareAttack
 * plays the prepare animation and blinks in red those summed cells whose tile slot type is in
 * targetSlots. Attack blocks fighting, and when the animation completes it asks the wave manager
 * for each wave, then unblocks and calls back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class JukElectricAttackerMulti : MonoBehaviour, IAttacker
    {
        protected IAnimManager _animManager;
        protected IProjectileFactory _projectileFactory;
        private LightingWaveManager _waveManager;

        protected Transform _moveTransform;

        private float _time = 0.1f;
        [SerializeField] private SlotType[] targetSlots;
        private IBlocker _blocker;

        private IBattleManager _battleManager;

        /// <summary>
        /// For example, the row {right, up} starts a wave at (1,0) from the owner and fires it
        /// upward, so (1,1) is the cell highlighted.
        /// </summary>
        private Vector2[,] attackHighlightCells =
        {
            {Vector2.zero, Vector2.left},
            {Vector2.zero, Vector2.up},
            {Vector2.right, Vector2.up},
            {Vector2.right, Vector2.right},

            {new Vector2(1, -1), Vector2.right},
            {new Vector2(1, -1), Vector2.down},
            {Vector2.down, Vector2.left},
            {Vector2.down, Vector2.down},

            {Vector2.zero, new Vector2(-1, 1)},
            {Vector2.down, -Vector2.one},
            {Vector2.right, Vector2.one},
            {new Vector2(1, -1), new Vector2(1, -1)},
        };

        private List<Vector2> attackCellList = new List<Vector2>();

        /// <summary>
        /// Recomputed on each read from _moveTransform's current position. It keeps only cells
        /// whose tile slot type is listed in targetSlots.
        /// </summary>
        private ICollection<Vector2> attackCellPoses
        {
            get
            {
                return attackCellList
                    .Select(direction => direction + (Vector2) _moveTransform.position)
                    .Where((pos =>
                    {
                        SlotType type = _battleManager.BattleGround.GetTileData(pos).slotType;
                        SlotType nextPosType = _battleManager.BattleGround.CheckNextMovePos(pos);

                        if (!targetSlots.Contains(type))
                        {
                            return false;
                        }

                        return true;
                    })).ToList();
            }
        }

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _battleManager = battleManager;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _waveManager = moveTransform.GetComponentInChildren<LightingWaveManager>();
            _waveManager.Init(battleManager, moveTransform);
            _moveTransform = moveTransform;
            _blocker = battleManager.Blocker;

            // attackCellList is only appended to, so each Init call adds another twelve offsets.
            InitAttackPoses();
        }

        private void InitAttackPoses()
        {
            for (int i = 0; i < attackHighlightCells.GetLength(0); i++)
            {
                Vector2 cellPos = attackHighlightCells[i, 0];
                Vector2 attackDirection = attackHighlightCells[i, 1];
                attackCellList.Add(cellPos + attackDirection);
            }
        }


        public void Attack(IBattleCollider charCollider)
        {
        }

        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            Attack(attackDirection, onAttackMoment, AnimTypes.none);
        }

        /// <summary>
        /// Fight is blocked for the length of the animation. customType falls back to the jump
        /// animation when left at none.
        /// </summary>
        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null,
            AnimTypes customType = AnimTypes.none)
        {
            SetHighlight(false);
            _blocker.Block(Blocks.Fight);
            AnimTypes typeAttack = customType == AnimTypes.none ? AnimTypes.jump : customType;
            _animManager.Play(typeAttack, () =>
            {
                for (int i = 0; i < attackHighlightCells.GetLength(0); i++)
                {
                    Vector2 cellPos = attackHighlightCells[i, 0];
                    Vector2 fireDirection = attackHighlightCells[i, 1];
                    AttackDirection(cellPos, fireDirection);
                }

                _blocker.Unblock(Blocks.Fight);
                onAttackMoment?.Invoke();
            });
        }

        public void SetHighlight(bool active)
        {
            if (active)
            {
                SingletonOne<CellHighlightManager>.Instance.PermanentBlinkCells(GetInstanceID(), attackCellPoses,
                    CellHighlightType.Red);
            }
            else
            {
                SingletonOne<CellHighlightManager>.Instance.RemovePermanentBlinkCells(GetInstanceID());
            }
        }

        void OnDisable()
        {
            SetHighlight(false);
        }

        public void PrepareAttack()
        {
            _animManager.Play(AnimTypes.prepare,null);
            SetHighlight(true);
        }

        /// <summary>
        /// Offsets are taken from this component's transform. A wave starts at delta and is created
        /// only if the wave manager accepts its first cell, delta plus fireVector.
        /// </summary>
        protected virtual void AttackDirection(Vector2 delta, Vector2 fireVector)
        {
            if (_waveManager.CouldCreate(delta + (Vector2) transform.position + fireVector))
            {
                _waveManager.CreateLightningWave(delta + (Vector2) transform.position, fireVector);
            }
        }
    }
}
