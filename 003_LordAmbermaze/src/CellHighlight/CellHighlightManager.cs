using System.Collections.Generic;
using LordAmbermaze.Core;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.CellHighlight
{
    /// <summary>
    /// Marks grid cells for an owner id, either in a steady colour or blinking. Each id holds one
    /// coloured set and one blinking set; setting a set again replaces the old one.
    /// </summary>
    public class CellHighlightManager : SingletonOne<CellHighlightManager>
    {
        /// <summary>
        /// One cell tile; it gets a BlinkSprite when it has none.
        /// </summary>
        [SerializeField]
        private SpriteRenderer cellPrefab;
        [SerializeField]
        private Color red = new Color(1f, 0.2f, 0.2f, 0.6f);
        [SerializeField]
        private Color yellow = new Color(1f, 0.85f, 0.2f, 0.6f);
        [SerializeField]
        private Color green = new Color(0.3f, 1f, 0.3f, 0.6f);

        private readonly Dictionary<int, List<SpriteRenderer>> colored = new Dictionary<int, List<SpriteRenderer>>();
        private readonly Dictionary<int, List<SpriteRenderer>> blinking = new Dictionary<int, List<SpriteRenderer>>();
        private readonly Stack<SpriteRenderer> pool = new Stack<SpriteRenderer>();

        public void SetCellsColor(int id, IEnumerable<Vector2> cells, CellHighlightType type)
        {
            RemoveCellsColor(id);
            colored[id] = Place(cells, type, false);
        }

        /// <summary>
        /// Returns the tiles that now blink.
        /// </summary>
        public List<SpriteRenderer> PermanentBlinkCells(int id, IEnumerable<Vector2> cells, CellHighlightType type)
        {
            RemovePermanentBlinkCells(id);
            return blinking[id] = Place(cells, type, true);
        }

        public void RemoveCellsColor(int id)
        {
            Release(colored, id);
        }

        public void RemovePermanentBlinkCells(int id)
        {
            Release(blinking, id);
        }

        public void PermanentBlinkTargets(int id, IEnumerable<Vector2> targets)
        {
            PermanentBlinkCells(id, targets, CellHighlightType.Red);
        }

        public void RemoveHighlightTargets(int id)
        {
            RemoveHighlightCells(id);
        }

        /// <summary>
        /// Removes both the coloured and the blinking cells of the id.
        /// </summary>
        public void RemoveHighlightCells(int id)
        {
            RemoveCellsColor(id);
            RemovePermanentBlinkCells(id);
        }

        private List<SpriteRenderer> Place(IEnumerable<Vector2> cells, CellHighlightType type, bool blink)
        {
            var placed = new List<SpriteRenderer>();
            foreach (var cell in cells)
            {
                var tile = pool.Count > 0 ? pool.Pop() : CreateTile();
                tile.transform.position = cell;
                // Set while the tile is inactive, so BlinkSprite starts its fade on activation.
                tile.GetComponent<BlinkSprite>().enabled = blink;
                tile.color = ColorOf(type);
                tile.gameObject.SetActive(true);
                placed.Add(tile);
            }
            return placed;
        }

        private void Release(Dictionary<int, List<SpriteRenderer>> sets, int id)
        {
            if (!sets.TryGetValue(id, out var tiles))
                return;
            sets.Remove(id);
            foreach (var tile in tiles)
            {
                if (tile == null)
                    continue;
                tile.gameObject.SetActive(false);
                pool.Push(tile);
            }
        }

        private SpriteRenderer CreateTile()
        {
            var tile = cellPrefab != null
                ? Instantiate(cellPrefab, transform)
                : new GameObject("cell").AddComponent<SpriteRenderer>();
            tile.transform.SetParent(transform);
            tile.gameObject.SetActive(false);
            if (tile.GetComponent<BlinkSprite>() == null)
                tile.gameObject.AddComponent<BlinkSprite>();
            return tile;
        }

        private Color ColorOf(CellHighlightType type)
        {
            switch (type)
            {
                case CellHighlightType.Yellow:
                    return yellow;
                case CellHighlightType.Green:
                    return green;
                default:
                    return red;
            }
        }
    }
}
