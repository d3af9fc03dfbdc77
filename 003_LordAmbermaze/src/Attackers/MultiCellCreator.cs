/*
 * Spawns temporary cells in a fixed set of directions around the attacker. Awake turns the
 * serialized directions into offset vectors and finds the battleground among the parents. Init
 * takes the temp-cell factory and a drop-position normalizer from under the move transform, adding
 * a normalizer to this object if none exists. Attack turns each offset into a world point, snaps
 * it, turns it back into an offset, and creates a cell there only if the tile passes the slot
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Attackers
{	
    public class MultiCellCreator : MonoBehaviour, IAttacker
    {
        protected ITempCellFactory _tempCellFactory;
		
        [SerializeField] private EMoveDirection[] _fireDirections;
        protected IEnumerable<Vector2> _fireVectors;
        protected Transform _moveTransform;
        protected IBattleGround _battleGround;
        /// <summary>
        /// Slot types allowed for whatever CheckNextMovePos reports at the target point.
        /// </summary>
        private SlotType[] targetSlots = new SlotType[]{SlotType.Empty, SlotType.Player};
        /// <summary>
        /// Slot types allowed for the tile itself; built in Init as Empty, Player and Enemy.
        /// </summary>
        private SlotType[] battleTargetSlots;
        private DropPositionNormalizator _dropNormalizator;

        private void Awake()
        {
            // Select is deferred, so the directions are converted again each time Attack loops
            // over _fireVectors.
            _fireVectors = _fireDirections.Select(direction=> Utils.DirectionToVector(direction));
            _battleGround = GetComponentInParent<IBattleGround>();
        }
        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _tempCellFactory = moveTransform.GetComponentInChildren<ITempCellFactory>();
            _tempCellFactory.Init(battleManager, moveTransform);
            _moveTransform = moveTransform;
            _dropNormalizator = _moveTransform.GetComponentInChildren<DropPositionNormalizator>();
            if (_dropNormalizator == null)
            {
                // Fallback: a normalizer added to this object and initialised here.
                _dropNormalizator = gameObject.AddComponent<DropPositionNormalizator>();
                _dropNormalizator.Init();
            }
            List<SlotType> _battleTargetSlots = targetSlots.ToList();
            _battleTargetSlots.Add(SlotType.Enemy);
            battleTargetSlots = _battleTargetSlots.ToArray();
        }
        public void Attack(IBattleCollider charCollider)
        {
        }

        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            foreach (Vector2 fireVector in _fireVectors)
            {
                // Example: offset (1,0) with the attacker at (3,2) gives the world point (4,2).
                Vector2 destinationPoint = fireVector +  (Vector2)transform.position;
                var normalizedVector = _dropNormalizator.IsPositionNormalized(destinationPoint) 
                    ? (Vector3)destinationPoint 
                    : _dropNormalizator.CalculateNormalizedPosition(destinationPoint);
                
                // The offset is measured from this transform after snapping, so a snapped point
                // can give an offset other than the configured one.
                var normalizedFireVector = (Vector2)(normalizedVector - transform.position); 
                if (CheckFireVector(normalizedFireVector))
                {
                    AttackDirection(normalizedFireVector);
                }
            }
        }

        private bool CheckFireVector(Vector2 fireVector)
        {            
            Vector2 nextPos = fireVector +  (Vector2)transform.position;
            var slotType = _battleGround.GetTileData(nextPos).slotType;
            var collideSlotType = _battleGround.CheckNextMovePos(nextPos);
            // The tile may be Empty, Player or Enemy, but CheckNextMovePos must report Empty or
            // Player, so a point it reports as Enemy gets no cell.
            return battleTargetSlots.Contains(slotType) && targetSlots.Contains(collideSlotType);
        }
		

        /// <summary>
        /// Override point; the default passes the offset, not the absolute position, to the
        /// factory.
        /// </summary>
        protected virtual void AttackDirection(Vector2 fireVector)
        {
            _tempCellFactory.CreateTempCell(fireVector);
        }
    }
}
