/*
 * Scatters a given number of silver drops over free cells of a 13 by 7 grid, one at a time with
 * short random pauses. SpawnCoins stores the count and the ObstaclesDetector in fields that the
 * SpawnProcess coroutine then reads. RecalculateDropPositions builds a shuffled list of cells not
 * taken by the detector's monsters and obstacles for the serialized slot types.
 */
using WELSANIA.Core;
using LordAmbermaze.AI;
using LordAmbermaze.DropRewards;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Core
{
    public class CoinsSpawner : Singleton<CoinsSpawner>
    {
        [SerializeField] 
        private SlotType[] obstacleSlots;
        
        private int amount;
        private ObstaclesDetector obstaclesDetector;
        
        System.Collections.Generic.List<Vector2Int> dropPositions = new System.Collections.Generic.List<Vector2Int>();
        
        public void SpawnCoins(int amount, ObstaclesDetector obstaclesDetector)
        {
            this.amount = amount;
            this.obstaclesDetector = obstaclesDetector;
            StartCoroutine(SpawnProcess());
        }

        private IEnumerator SpawnProcess()
        {
            RecalculateDropPositions();
            for (int i = 0; i < amount; i++)
            {
                // Coins beyond the free-cell count wrap around: with 88 free cells, coin index 90
                // lands on cell 90 % 88 = 2.
                int idx = i;

                if (i >= dropPositions.Count)
                {
                    idx = i % dropPositions.Count;
                }

                yield return new WaitForSeconds(Random.Range(0.01f, 0.05f));

                var targetPosition = dropPositions[idx].ToPosition() + obstaclesDetector.initPosDelta;
                
                Singleton<DropsManager>.Instance.CreateDrop(DropType.silver, targetPosition, autotake: true, allowTurn: true);
            }
        }

        private void RecalculateDropPositions()
        {
            dropPositions.Clear();
            var obstacleSlots = obstaclesDetector.GetMonstersAndObstacles(this.obstacleSlots).ToHashSet();
            
            // x runs from -6 to 6 and y from -3 to 3, giving 13 × 7 = 91 candidate cells.
            for (int xPos = -6; xPos < 7; ++xPos)
            {
                for (int yPos = -3; yPos < 4; ++yPos)
                {
                    var slotPosition = new Vector2Int(xPos, yPos);
                    if (!obstacleSlots.Contains(slotPosition))
                    {
                        dropPositions.Add(slotPosition);
                    }
                }
            }

            var rand = new System.Random();
            dropPositions = dropPositions.OrderBy(_ => rand.Next()).ToList();
        }
    }
}
