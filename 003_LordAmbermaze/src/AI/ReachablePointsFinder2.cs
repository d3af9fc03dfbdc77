/*
 * For each entry in stepsArray, this finds the cells reachable from start by a path of exactly
 * that many orthogonal moves that avoids obstacles, and picks one of them at random. A cell
 * already picked, or listed in usedPositions, is never picked again. Results follow stepsArray
 * order, but an entry with no free cell is skipped, so the list can be shorter than stepsArray.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace LordAmbermaze.AI
{
public class ReachablePointsFinder2
{
    public static List<Vector2Int> GetPointsInMultipleSteps(Vector2Int start, int[] stepsArray, HashSet<Vector2Int> obstacles, HashSet<Vector2Int> usedPositions = null)
    {
        var selectedPoints = new List<Vector2Int>();
        // A new set is built, so adding picks to it leaves the caller's usedPositions unchanged.
        var alreadyUsed = usedPositions != null ? new HashSet<Vector2Int>(usedPositions) : new HashSet<Vector2Int>();

        foreach (var steps in stepsArray)
        {
            // Ordering by a fresh Random.value key shuffles the list, so taking its first element
            // is a uniform random pick.
            var availablePoints = GetReachablePoints(start, steps, obstacles)
                .Where(p => !selectedPoints.Contains(p) && !alreadyUsed.Contains(p))
                .OrderBy(_ => Random.value) // Shuffle the list
                .ToList();

            if (availablePoints.Count == 0)
            {
                continue;
            }

            // Pick the first available point
            var bestPoint = availablePoints[0];
            selectedPoints.Add(bestPoint);
            alreadyUsed.Add(bestPoint);
        }

        return selectedPoints;
    }

    private static List<Vector2Int> GetReachablePoints(Vector2Int start, int steps, HashSet<Vector2Int> obstacles)
    {
        Vector2Int[] directions = { new Vector2Int(0, 1), new Vector2Int(1, 0), new Vector2Int(0, -1), new Vector2Int(-1, 0) };

        var queue = new Queue<(Vector2Int, int, HashSet<Vector2Int>)>();
        var resultSet = new HashSet<Vector2Int>();

        // Each queue entry carries its own visited set, so a path never steps back onto its own
        // cells. With steps 2 and no obstacles this gives 8 cells: (±2,0), (0,±2) and (±1,±1), but
        // not start itself; with steps 0 it gives only start.
        queue.Enqueue((start, steps, new HashSet<Vector2Int> { start }));
        while (queue.Count > 0)
        {
            var (current, stepsRemaining, visited) = queue.Dequeue();
            if (stepsRemaining == 0)
            {
                // The set merges endpoints that several paths reach.
                resultSet.Add(current);
                continue;
            }
            foreach (var direction in directions)
            {
                Vector2Int next = current + direction;
                if (!visited.Contains(next) && !obstacles.Contains(next))
                {
                    // Copying the set for every branch keeps paths independent, but the number of
                    // paths, and so the work, grows quickly with steps.
                    var newVisited = new HashSet<Vector2Int>(visited) { next };
                    queue.Enqueue((next, stepsRemaining - 1, newVisited));
                }
            }
        }
        return resultSet.ToList();
    }
}
}
