using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.AI
{
    /// <summary>
    /// Finds the cells of the room that hold given slots. Cells are counted from initPosDelta, the
    /// room root's position: cell.ToPosition() + initPosDelta is the cell's centre.
    /// </summary>
    public class ObstaclesDetector : MonoBehaviour
    {
        public Vector2 initPosDelta;

        private BattleGround _battleGround;

        private void Awake()
        {
            _battleGround = GetComponentInParent<BattleGround>();
            if (_battleGround != null)
            {
                initPosDelta = _battleGround.BattleTransform.position;
            }
        }

        /// <summary>
        /// The cells whose monster, obstacle or ground slot is one of slotTypes.
        /// </summary>
        public IEnumerable<Vector2Int> GetMonstersAndObstacles(SlotType[] slotTypes)
        {
            if (_battleGround == null)
            {
                return Enumerable.Empty<Vector2Int>();
            }

            var slots = new HashSet<SlotType>(slotTypes ?? new SlotType[0]);
            var (min, max) = _battleGround.GetCellBounds();
            var result = new List<Vector2Int>();
            for (int x = min.x; x <= max.x; x++)
            {
                for (int y = min.y; y <= max.y; y++)
                {
                    Vector2 pos = _battleGround.CellToPos(new Vector2Int(x, y));
                    if (slots.Contains(_battleGround.GetTileData(pos).slotType))
                    {
                        result.Add((pos - initPosDelta).ToVector2Int());
                    }
                }
            }
            return result;
        }
    }
}
