/*
 * For one direction, collects the tile data of the cells the unit's body would cover, then answers
 * questions about them: may it step, should it link with another mover, may it strike, is
 * something in the way. Init runs first, and UpdateChecker runs before the queries for that
 * direction, because every query reads the list it fills. Without a BattleGround the list stays
 * empty, so CouldMove and ShouldConnect return false.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.InteractableSlots;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    /// <summary>
    /// Reads the cells a unit's body covers once moved by a direction, as they are after the moves
    /// already started in this turn, leaving out the cells the unit holds itself.
    /// </summary>
    public class TileChecker : MonoBehaviour, ITileChecker
    {
        private BattleGround _battleGround;
        private Transform _moveTransform;
        private IBodyTiles _bodyTiles;
        private IMoveConnector _self;
        private readonly List<TileData> _tiles = new List<TileData>();

        public AInteractableSlots InteractableSlots { get; private set; }

        /// <summary>
        /// The cells found by the last UpdateChecker.
        /// </summary>
        public IReadOnlyList<TileData> Tiles => _tiles;

        public void Init(IBattleGround battleGround, Transform moveTransform, AInteractableSlots interactableSlots,
            IMoveConnector self)
        {
            // An IBattleGround of any other class becomes null here, and UpdateChecker then finds
            // no cells.
            _battleGround = battleGround as BattleGround;
            _moveTransform = moveTransform;
            InteractableSlots = interactableSlots;
            _self = self;
            // Body tiles are looked up under the move transform; without them the unit counts as
            // one cell.
            _bodyTiles = moveTransform.GetComponentInChildren<IBodyTiles>();
        }

        public void UpdateChecker(Vector2 direction)
        {
            _tiles.Clear();
            if (_battleGround == null)
            {
                return;
            }

            foreach (var cell in GetCells(direction))
            {
                var tile = _battleGround.GetNextTileData(cell);
                // Skips cells the unit itself holds and cells already listed under the same grid
                // cell. Example: a two-cell body moving right has its back cell land on its own
                // front cell, so only the new front cell is kept.
                if (IsOwn(tile) || _tiles.Any(t => _battleGround.Cell(t.pos) == _battleGround.Cell(tile.pos)))
                {
                    continue;
                }
                _tiles.Add(tile);
            }
        }

        public bool CouldMove()
        {
            // An empty list means no move: at least one cell is needed, and every cell must be
            // walkable.
            return _tiles.Count > 0 && _tiles.All(t => InteractableSlots.HaveWalkThroughSlot(t.slotType));
        }

        public bool ShouldConnect()
        {
            // Linking needs no obstacle, at least one connectable unit ahead, and every other cell
            // walkable.
            if (HaveObstacle() || !_tiles.Any(IsConnectable))
            {
                return false;
            }
            return _tiles.All(t => IsConnectable(t) || InteractableSlots.HaveWalkThroughSlot(t.slotType));
        }

        public bool CouldAttack()
        {
            // A cell that is both attackable and an obstacle counts only when the slots allow
            // attacking obstacles.
            return _tiles.Any(t => InteractableSlots.HaveAttackableSlot(t.slotType)
                && (InteractableSlots.AttackObstacles || !InteractableSlots.HaveObstacleSlot(t.slotType)));
        }

        public bool HaveObstacle()
        {
            return _tiles.Any(t => InteractableSlots.HaveObstacleSlot(t.slotType));
        }

        public IEnumerable<SlotType> GetObstacleSlots()
        {
            return InteractableSlots.ObstacleSlotTypes;
        }

        /// <summary>
        /// The units a connection waits on: the connectable ones in the cells ahead.
        /// </summary>
        public IEnumerable<IMoveConnector> GetConnectors()
        {
            // Distinct keeps a unit that fills two of the cells from being listed twice.
            return _tiles.Where(IsConnectable).Select(t => t.moveConnector).Distinct();
        }

        private bool IsConnectable(TileData tile)
        {
            return tile.moveConnector != null && InteractableSlots.HaveConnectableSlot(tile.slotType);
        }

        private bool IsOwn(TileData tile)
        {
            // A tile is the unit's own when it holds the same mover or the same battle collider.
            return _self != null && (tile.moveConnector == _self
                || tile.BattleCollider != null && tile.BattleCollider == _self.BattleCollider);
        }

        private IEnumerable<Vector2> GetCells(Vector2 direction)
        {
            if (_bodyTiles != null)
            {
                return _bodyTiles.GetCheckCells(direction);
            }
            // With no body tiles, the one cell checked is the transform position plus the
            // direction.
            return new[] { (Vector2)_moveTransform.position + direction };
        }
    }
}
