/*
 * Extends CellDistanceCondition to bodies that cover several tiles, read from an IBodyTiles under
 * the moving transform. UpdateZone spreads the base zone offsets from every body tile and keeps
 * each resulting cell once. ConditionCheck passes as soon as any body tile meets the distance test
 * against the player. Init must run before either, since both read bodyTiles.
 */
using LordAmbermaze.Core;
using UnityEngine;
using WELSANIA.Core.Conditions;
using LordAmbermaze.AI;

namespace LordAmbermaze.Behaviour.BehaviourConditions
{
    public class BigCellDistanceCondition : CellDistanceCondition
    {
        private IBodyTiles bodyTiles;
        public override void Init(Transform moveTransform) {
            base.Init(moveTransform);
            // Searched under the moving transform, including its children.
            bodyTiles = moveTransform.GetComponentInChildren<IBodyTiles>();
        }
        protected override void UpdateZone()
        {
            _zoneCells.Clear();
            Vector3 currentPos = _moveTransform.position;
            Vector2[,] tiles = bodyTiles.Tiles;
            int maxI = tiles.GetUpperBound(0);
            int maxJ = tiles.GetUpperBound(1);
            // The loops use the array's own lower and upper bounds, so every element of the tile
            // array is visited.
            for (int i = tiles.GetLowerBound(0); i <= maxI; i++)
            {
                for (int j = tiles.GetLowerBound(1); j <= maxJ; j++)
                {
                    Vector2 tile = tiles[i, j];
                    foreach (Vector2 pos in _zoneCellsOffset)
                    {
                        // A cell is the offset plus the position plus the tile plus (0.5, -0.5);
                        // e.g. position (2, 3), tile (1, 0) and offset (0, 0) give (3.5, 2.5).
                        Vector2 cellPos = pos + (Vector2)currentPos + tile + new Vector2(0.5f, -0.5f);
                        // Contains skips cells already reached from a neighbouring tile; it is a
                        // linear search, so cost grows with tiles times offsets times zone size.
                        if (!_zoneCells.Contains(cellPos))
                        {
                            _zoneCells.Add(cellPos);
                        }
                    }
                }
            }
        }
        protected override bool ConditionCheck() {
            Vector2 targetPos = _aImanager.PlayerPos;
            Vector2[,] tiles = bodyTiles.Tiles;
            Vector3 currentPos = _moveTransform.position;
            int maxI = tiles.GetUpperBound(0);
            int maxJ = tiles.GetUpperBound(1);
            for (int i = tiles.GetLowerBound(0); i <= maxI; i++)
            {
                for (int j = tiles.GetLowerBound(1); j <= maxJ; j++)
                {
                    Vector2 tile = tiles[i, j];
                    Vector2 cellPos = (Vector2)currentPos + tile + new Vector2(0.5f, -0.5f);
                    // Chebyshev distance: player (5.5, 3.5) against cell (3.5, 2.5) gives x = 2
                    // and y = 1, so 2 is compared, and a diagonal step counts as one.
                    int x = Mathf.RoundToInt(Mathf.Abs(targetPos.x - cellPos.x));
                    int y = Mathf.RoundToInt(Mathf.Abs(targetPos.y - cellPos.y));
                    // Returns on the first tile that passes, so the result is true when any part
                    // of the body meets the condition.
                    if(SimpleCondition.Check( Mathf.Max(x, y) , _distanceToPlayer,_comparator)){
                    return true;
                    }
                }
            }
            return false;
        }
    }
}
