/*
 * Turns the BoxCollider2D components under this object into a set of grid tiles, one per unit cell
 * each box covers. Init must run first: it rebuilds Tiles from scratch and then deactivates each
 * child collider's object once it has been read. ToString lists the tiles separated by spaces.
 */
using System.Collections.Generic;
using System.Text;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    public class ColliderZone : MonoBehaviour, IColliderZone
    {
        private HashSet<Vector2Int> _tiles = new HashSet<Vector2Int>();
        public HashSet<Vector2Int> Tiles => _tiles;
        public bool inactive;

        public void Init()
        {
            InitTiles();
        }

        private void InitTiles()
        {
            _tiles = new HashSet<Vector2Int>();
            foreach (var c in GetComponentsInChildren<BoxCollider2D>())
            {
                Vector2 size = c.size;
                // This is the centre of the box's lower-left cell in world space. For example,
                // size (2,1), offset (0,0) and position (3,4) give pos (2.5,4), so the cells are
                // (2.5,4) and (3.5,4) before conversion.
                Vector2 pos = c.offset - size / 2 + 0.5f*Vector2.one + (Vector2)c.transform.position;
                // The comparison against a float counts partial cells: a width of 2.5 gives
                // columns 0, 1 and 2.
                for (int i = 0; i < size.x; i++)
                    for (int j = 0; j < size.y; j++)
                    {
                        Vector2 result = new Vector2(i, j) + pos;
                        _tiles.Add(result.ToVector2Int());
                    }

                c.gameObject.SetActive(false);
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var z in Tiles)
                sb.Append($"{z} ");
            return sb.ToString();
        }
    }
}
