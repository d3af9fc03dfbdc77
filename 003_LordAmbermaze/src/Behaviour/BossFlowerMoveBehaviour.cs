/*
 * Replaces the flower's spawn cells with the ring of cells around the body that the IBodyTiles
 * component reports. Init finds that component; without one the base cells are kept.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// The big flower grows its minions on any cell touching its body, diagonals included.
    /// </summary>
    public class BossFlowerMoveBehaviour : FlowerMoveBehaviour
    {
        private IBodyTiles _bodyTiles;

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            _bodyTiles = moveTransform.GetComponentInChildren<IBodyTiles>();
        }

        protected override IEnumerable<Vector2> GetSpawnCells()
        {
            if (_bodyTiles == null)
                return base.GetSpawnCells();

            // The body cells at the current position, with no offset.
            var body = _bodyTiles.GetCheckCells(Vector2.zero, _moveTransform.position);
            var ring = new List<Vector2>();
            foreach (var cell in body)
                for (int x = -1; x <= 1; x++)
                    for (int y = -1; y <= 1; y++)
                    {
                        var pos = cell + new Vector2(x, y);
                        // Cells are compared within 0.1 so that float drift does not let a body
                        // cell, or a cell already in the ring, be added again. For example, a
                        // one-cell body gives its eight neighbours.
                        if (!body.Any(b => Vector2.Distance(b, pos) < 0.1f) && !ring.Any(r => Vector2.Distance(r, pos) < 0.1f))
                            ring.Add(pos);
                    }
            return ring;
        }
    }
}
