using System.Collections.Generic;
using System.Linq;
using AI.A_Star;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.AI
{
    /// <summary>
    /// Ways over the room's grid, on the room root. A cell is closed when its slot, as it is once
    /// the moves of the turn are over, is one of the given obstacles; the target cell is always
    /// open. Searches are breadth first, so every way found is a shortest one.
    /// </summary>
    public class AIManager : MonoBehaviour
    {
        private static readonly Vector2Int[] PlusSteps =
        {
            Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left
        };

        private static readonly Vector2Int[] DiagonalSteps =
        {
            Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left,
            new Vector2Int(1, 1), new Vector2Int(1, -1), new Vector2Int(-1, -1), new Vector2Int(-1, 1)
        };

        private BattleGround _battleGround;

        private BattleGround Ground => _battleGround != null
            ? _battleGround
            : _battleGround = GetComponent<BattleGround>() ?? GetComponentInParent<BattleGround>()
                ?? GetComponentInChildren<BattleGround>();

        /// <summary>
        /// Where the hero is, or will be once its current move is over.
        /// </summary>
        public Vector2 PlayerPos => Ground.PlayerNextPos;

        private Vector2Int PlayerCell => Ground.Cell(PlayerPos);

        #region Toward and from the player

        /// <summary>
        /// The first step of a shortest way to the hero. With no way, the step along the longer
        /// gap to the hero.
        /// </summary>
        public Vector2 GetMoveDirectionToPlayer(Vector2 from, IEnumerable<SlotType> obstacles,
            PathType pathType = PathType.Plus)
        {
            var path = FindPath(Ground.Cell(from), PlayerCell, obstacles, pathType);
            if (path == null)
            {
                return GreedyStep(Ground.Cell(from), PlayerCell);
            }
            return path.Count > 0 ? (Vector2)(path[0] - Ground.Cell(from)) : Vector2.zero;
        }

        public Vector2 GetMoveDirectionToPlayerDiagonal(Vector2 from, IEnumerable<SlotType> obstacles, PathType pathType)
        {
            return GetMoveDirectionToPlayer(from, obstacles, pathType);
        }

        /// <summary>
        /// The cells of a shortest way to the hero, the hero's cell last and the start left out;
        /// null when there is none.
        /// </summary>
        public List<Vector2> GetPathToPlayerDiagonal(Vector2 from, IEnumerable<SlotType> obstacles, PathType pathType)
        {
            return FindPath(Ground.Cell(from), PlayerCell, obstacles, pathType)?.Select(Ground.CellToPos).ToList();
        }

        /// <summary>
        /// The step to the open neighbour farthest from the hero by way length, if it is farther
        /// than where the unit stands; zero otherwise.
        /// </summary>
        public Vector2 GetMoveDirectionFromPlayer(Vector2 from, IEnumerable<SlotType> obstacles)
        {
            var obstacleSet = new HashSet<SlotType>(obstacles ?? Enumerable.Empty<SlotType>());
            Vector2Int start = Ground.Cell(from);
            var distances = Distances(PlayerCell, start, obstacleSet, PathType.Plus);

            int Distance(Vector2Int cell) => distances.TryGetValue(cell, out int d)
                ? d
                : Mathf.Abs(cell.x - PlayerCell.x) + Mathf.Abs(cell.y - PlayerCell.y);

            Vector2Int best = start;
            int bestDistance = Distance(start);
            foreach (var step in PlusSteps)
            {
                Vector2Int cell = start + step;
                if (IsClosed(cell, obstacleSet) || Ground.CheckNextMovePos(Ground.CellToPos(cell)) != SlotType.Empty)
                {
                    continue;
                }

                int distance = Distance(cell);
                if (distance > bestDistance)
                {
                    best = cell;
                    bestDistance = distance;
                }
            }

            return best - start;
        }

        #endregion

        #region Cells

        /// <summary>
        /// The first step of a shortest way between two cells given as world positions turned to
        /// Vector2Int; zero when there is none.
        /// </summary>
        public Vector2 GetDirectionToCell(Vector2Int from, Vector2Int to, IEnumerable<SlotType> obstacles)
        {
            Vector2Int start = Ground.Cell(from.ToPosition());
            Vector2Int target = Ground.Cell(to.ToPosition());
            var path = FindPath(start, target, obstacles, PathType.Plus);
            return path != null && path.Count > 0 ? (Vector2)(path[0] - start) : Vector2.zero;
        }

        /// <summary>
        /// A random open cell of the room (cells counted from the room root) farther from the hero
        /// than from is; any open cell when there is none such.
        /// </summary>
        public Vector2Int GetEmptyTeleportPosition(Vector2Int from, SlotType[] obstacles)
        {
            var obstacleSet = new HashSet<SlotType>(obstacles ?? new SlotType[0]);
            var open = AllCells().Where(cell => cell != from && !IsClosed(cell, obstacleSet)).ToList();
            if (open.Count == 0)
            {
                return from;
            }

            float fromDistance = Vector2Int.Distance(from, PlayerCell);
            var farther = open.Where(cell => Vector2Int.Distance(cell, PlayerCell) > fromDistance).ToList();
            return Utils.Rand(farther.Count > 0 ? farther : open);
        }

        /// <summary>
        /// Up to amount cells that end a way of exactly steps moves from the hero, far apart from
        /// each other (cells counted from the room root).
        /// </summary>
        public List<Vector2Int> GetPointsInSteps(int steps, int amount, SlotType[] obstacles)
        {
            return ReachablePointsFinder.GetPointsInSteps(PlayerCell, steps, amount, ClosedCells(obstacles));
        }

        /// <summary>
        /// One random cell for each entry of steps, a way of that many moves from the hero, none
        /// of them in used (cells counted from the room root).
        /// </summary>
        public List<Vector2Int> GetPointsInMultipleSteps(int[] steps, SlotType[] obstacles, HashSet<Vector2Int> used)
        {
            return ReachablePointsFinder2.GetPointsInMultipleSteps(PlayerCell, steps, ClosedCells(obstacles), used);
        }

        /// <summary>
        /// The room's cells whose slot is one of slotTypes, counted from the room root.
        /// </summary>
        public IEnumerable<Vector2Int> GetCells(IEnumerable<SlotType> slotTypes)
        {
            var slots = new HashSet<SlotType>(slotTypes ?? Enumerable.Empty<SlotType>());
            return AllCells().Where(cell => slots.Contains(Ground.GetTileData(Ground.CellToPos(cell)).slotType)).ToList();
        }

        #endregion

        #region Search

        private List<Vector2Int> FindPath(Vector2Int start, Vector2Int target, IEnumerable<SlotType> obstacles,
            PathType pathType)
        {
            var obstacleSet = new HashSet<SlotType>(obstacles ?? Enumerable.Empty<SlotType>());
            if (pathType == PathType.connectionHighPriority)
            {
                obstacleSet.Remove(SlotType.Enemy);
            }

            if (start == target)
            {
                return new List<Vector2Int>();
            }

            var distances = Distances(target, start, obstacleSet, pathType);
            if (!distances.ContainsKey(start))
            {
                return null;
            }

            var steps = pathType == PathType.Diagonal ? DiagonalSteps : PlusSteps;
            var path = new List<Vector2Int>();
            Vector2Int current = start;
            while (current != target)
            {
                int currentDistance = distances[current];
                var next = steps.Select(step => current + step)
                    .Where(cell => distances.TryGetValue(cell, out int d) && d == currentDistance - 1);
                if (pathType == PathType.Manual)
                {
                    Vector2Int gap = target - current;
                    next = next.OrderByDescending(cell =>
                        Mathf.Abs(gap.x) >= Mathf.Abs(gap.y) ? Mathf.Abs(cell.x - current.x) : Mathf.Abs(cell.y - current.y));
                }
                current = next.First();
                path.Add(current);
            }

            return path;
        }

        /// <summary>
        /// Way lengths from target to every open cell it reaches; start counts as open.
        /// </summary>
        private Dictionary<Vector2Int, int> Distances(Vector2Int target, Vector2Int start, HashSet<SlotType> obstacles,
            PathType pathType)
        {
            var steps = pathType == PathType.Diagonal ? DiagonalSteps : PlusSteps;
            var (min, max) = Ground.GetCellBounds();
            var distances = new Dictionary<Vector2Int, int> { [target] = 0 };
            var queue = new Queue<Vector2Int>();
            queue.Enqueue(target);

            while (queue.Count > 0)
            {
                var cell = queue.Dequeue();
                if (cell == start)
                {
                    continue;
                }

                foreach (var step in steps)
                {
                    var next = cell + step;
                    if (distances.ContainsKey(next) || !Inside(next, min, max) || next != start && IsClosed(next, obstacles))
                    {
                        continue;
                    }

                    distances[next] = distances[cell] + 1;
                    queue.Enqueue(next);
                }
            }

            return distances;
        }

        private bool IsClosed(Vector2Int cell, HashSet<SlotType> obstacles)
        {
            return obstacles.Contains(Ground.CheckNextMovePos(Ground.CellToPos(cell)));
        }

        private HashSet<Vector2Int> ClosedCells(IEnumerable<SlotType> obstacles)
        {
            var obstacleSet = new HashSet<SlotType>(obstacles ?? Enumerable.Empty<SlotType>());
            var (min, max) = Ground.GetCellBounds();
            var closed = new HashSet<Vector2Int>(AllCells().Where(cell => IsClosed(cell, obstacleSet)));
            // The ring around the room closes the search in.
            for (int x = min.x - 1; x <= max.x + 1; x++)
            {
                closed.Add(new Vector2Int(x, min.y - 1));
                closed.Add(new Vector2Int(x, max.y + 1));
            }
            for (int y = min.y - 1; y <= max.y + 1; y++)
            {
                closed.Add(new Vector2Int(min.x - 1, y));
                closed.Add(new Vector2Int(max.x + 1, y));
            }
            return closed;
        }

        private IEnumerable<Vector2Int> AllCells()
        {
            var (min, max) = Ground.GetCellBounds();
            for (int x = min.x; x <= max.x; x++)
            {
                for (int y = min.y; y <= max.y; y++)
                {
                    yield return new Vector2Int(x, y);
                }
            }
        }

        private static bool Inside(Vector2Int cell, Vector2Int min, Vector2Int max)
        {
            return cell.x >= min.x && cell.y >= min.y && cell.x <= max.x && cell.y <= max.y;
        }

        private static Vector2 GreedyStep(Vector2Int from, Vector2Int to)
        {
            Vector2Int gap = to - from;
            if (gap == Vector2Int.zero)
            {
                return Vector2.zero;
            }
            return Mathf.Abs(gap.x) >= Mathf.Abs(gap.y)
                ? new Vector2(Mathf.Sign(gap.x), 0)
                : new Vector2(0, Mathf.Sign(gap.y));
        }

        #endregion
    }
}
