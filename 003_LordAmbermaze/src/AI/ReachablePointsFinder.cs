using System.Collections.Generic;
using UnityEngine;
namespace LordAmbermaze.AI
{
public class ReachablePointsFinder
{
    /// <summary>
    /// Returns up to pointsAmount cells that end a path of exactly steps moves from start, chosen
    /// to lie far apart from each other.
    /// </summary>
    public static List<Vector2Int> GetPointsInSteps(Vector2Int start, int steps, int pointsAmount, HashSet<Vector2Int> obstacles)
    {
        List<Vector2Int> reachablePoints = GetReachablePoints(start, steps, obstacles);
        return SelectMaximallyDistantPoints(reachablePoints, pointsAmount);
    }

    /// <summary>
    /// Collects the end cells of every 4-way path of exactly steps moves that never revisits a cell
    /// and never enters an obstacle. Start counts as visited, so it is never an end cell when steps
    /// is above 0. On open ground, 2 steps gives 8 cells: (0,±2), (±2,0) and (±1,±1). With 0 steps
    /// the result is just start. Each path is queued separately, so work grows with the number of
    /// such paths.
    /// </summary>
    private static List<Vector2Int> GetReachablePoints(Vector2Int start, int steps, HashSet<Vector2Int> obstacles)
    {
        Vector2Int[] directions = { new Vector2Int(0, 1), new Vector2Int(1, 0), new Vector2Int(0, -1), new Vector2Int(-1, 0) };
        // Use BFS to check all reachable points within the given steps
        Queue<(Vector2Int, int, HashSet<Vector2Int>)> queue = new Queue<(Vector2Int, int, HashSet<Vector2Int>)>();
        HashSet<Vector2Int> resultSet = new HashSet<Vector2Int>();

        queue.Enqueue((start, steps, new HashSet<Vector2Int> { start }));
        while (queue.Count > 0)
        {
            var (current, stepsRemaining, visited) = queue.Dequeue();
            if (stepsRemaining == 0)
            {
                if (!resultSet.Contains(current))
                {
                    resultSet.Add(current);
                }
                continue;
            }

            foreach (var direction in directions)
            {
                Vector2Int next = current + direction;

                if (!visited.Contains(next) && !obstacles.Contains(next))
                {
                    // Each branch gets its own copy, so sibling paths can still pass through this
                    // cell.
                    var newVisited = new HashSet<Vector2Int>(visited) { next };
                    queue.Enqueue((next, stepsRemaining - 1, newVisited));
                }
            }
        }

        return new List<Vector2Int>(resultSet);
    }

    /// <summary>
    /// Greedy farthest-point pick by Euclidean distance, seeded with the first candidate, whose
    /// place depends on hash set order. From (0,2) among (2,0), (0,-2) and (-2,0), the next pick is
    /// (0,-2) at distance 4 over 2.83. A pointsAmount of 0 or below still yields one point when
    /// there are candidates.
    /// </summary>
    private static List<Vector2Int> SelectMaximallyDistantPoints(List<Vector2Int> candidates, int pointsAmount)
    {
        // With no more candidates than requested, all are returned without spreading.
        if (candidates.Count <= pointsAmount)
        {
            return new List<Vector2Int>(candidates);
        }

        // Start by selecting the first candidate as the initial point
        List<Vector2Int> selectedPoints = new List<Vector2Int> { candidates[0] };

        // Repeatedly select the candidate that is furthest from the set of selected points
        while (selectedPoints.Count < pointsAmount)
        {
            Vector2Int furthestPoint = Vector2Int.zero;
            float maxMinDistance = float.MinValue;

            foreach (var candidate in candidates)
            {
                if (!selectedPoints.Contains(candidate))
                {
                    float minDistanceToSelected = float.MaxValue;

                    // Calculate the minimum distance from this candidate to any of the selected points
                    foreach (var selected in selectedPoints)
                    {
                        float distance = Vector2Int.Distance(candidate, selected);
                        if (distance < minDistanceToSelected)
                        {
                            minDistanceToSelected = distance;
                        }
                    }

                    // If this candidate is the furthest so far, mark it as the next point to add
                    if (minDistanceToSelected > maxMinDistance)
                    {
                        // Strict comparison keeps the earliest candidate on ties.
                        maxMinDistance = minDistanceToSelected;
                        furthestPoint = candidate;
                    }
                }
            }

            // maxMinDistance keeps its start value when nothing was picked; then selection stops
            // and fewer than pointsAmount points come back.
            if (maxMinDistance > float.MinValue)
            {
                selectedPoints.Add(furthestPoint);
            }
            else
            {
                // break if no suitable point is found
                break;
            }
        }

        return selectedPoints;
    }
}
}
