/*
 * Prices a chest as the base cost for its chest type, scaled by a coefficient for the current
 * biome and level and rounded up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze
{
    public class CostCalculator
    {
        private static Dictionary<DropRewards.ChestType, int> baseCostDict = new Dictionary<DropRewards.ChestType, int>
        {
            { DropRewards.ChestType.none, 1 },
            { DropRewards.ChestType.simple, 5 },
            { DropRewards.ChestType.gold, 10 },
            { DropRewards.ChestType.giga, 15 },
            { DropRewards.ChestType.challenge, 31 },
        };

        /// <summary>
        /// Keyed by (biome, level); only the listed pairs exist, so any other pair such as (1, 2)
        /// makes the indexer in GetCost throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<Vector2Int, float> coefCostDict = new Dictionary<Vector2Int, float>
        {
            { new Vector2Int(0, 0), 0.6f },
            { new Vector2Int(0, 1), 0.6f },
            { new Vector2Int(0, 2), 0.84f },
            
            { new Vector2Int(1, 0), 1.44f },
            { new Vector2Int(1, 1), 3.36f },
            
            { new Vector2Int(2, 0), 3.84f },
            { new Vector2Int(2, 1), 6f },
            
            { new Vector2Int(3, 0), 6f },
        };
        
        public static int GetCost(DropRewards.ChestType chestType)
        {
            var curBiom = Level.LevelManager.Instance.CurBiom;
            var curLevel = Level.LevelManager.Instance.CurLevel;
            var baseCost = baseCostDict[chestType];
            var coef = coefCostDict[new Vector2Int(curBiom, curLevel)];
            // Rounds up: gold 10 at (1, 1) gives 10 × 3.36 = 33.6, so 34.
            return Mathf.CeilToInt(baseCost * coef);
        }
    } 
}
