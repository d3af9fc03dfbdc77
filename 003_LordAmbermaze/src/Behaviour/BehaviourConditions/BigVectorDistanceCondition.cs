/*
 * Extends VectorDistanceCondition to bodies that cover several tiles, read from an IBodyTiles
 * under the moving transform. UpdateZone spreads the base zone offsets from every body tile,
 * keeping each cell once. ConditionCheck measures straight-line distance from each body tile to
 * the player and passes on the first tile that meets the comparator. Init must run before either,
 * since both read bodyTiles.
 */
using LordAmbermaze.Core;
using UnityEngine;
using WELSANIA.Core.Conditions;
using LordAmbermaze.AI;

namespace LordAmbermaze.Behaviour.BehaviourConditions
{
    public class BigVectorDistanceCondition : VectorDistanceCondition
    {
        private IBodyTiles bodyTiles;
        public override void Init(Transform moveTransform) {
            base.Init(moveTransform);
            bodyTiles = moveTransform.GetComponentInChildren<IBodyTiles>();
        }
        protected override void UpdateZone() {
            _zoneCells.Clear();
            Vector3 currentPos = _moveTransform.position;
            // Tile offsets are added to the transform position together with (0.5, -0.5) to reach
            // each tile's cell.
            Vector2[,] tiles = bodyTiles.Tiles;
            int maxI = tiles.GetUpperBound(0);
            int maxJ = tiles.GetUpperBound(1);
            for (int i = tiles.GetLowerBound(0); i <= maxI; i++)
            {
                for (int j = tiles.GetLowerBound(1); j <= maxJ; j++)
                {
                    Vector2 tile = tiles[i, j];
                    foreach (Vector2 pos in _zoneCellsOffset)
                    {
                        Vector2 cellPos = pos + (Vector2)currentPos + tile + new Vector2(0.5f, -0.5f);
                        // Duplicate cells from overlapping tiles are kept out of the list with a
                        // linear Contains check.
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
                    // Same cell formula as UpdateZone, without any zone offset.
                    Vector2 cellPos = (Vector2)currentPos + tile + new Vector2(0.5f, -0.5f);
                    // Distance is rounded to two decimals before comparing; e.g. cell (3.5, 2.5)
                    // and player (4.5, 3.5) are about 1.4142 apart and compare as 1.41.
                    var dist =(float) System.Math.Round( Vector2.Distance(targetPos, cellPos),2);
                    if (SimpleCondition.Check(dist, _distanceToPlayer, _comparator))
                    {
                        // Any single tile passing is enough for the whole body.
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
