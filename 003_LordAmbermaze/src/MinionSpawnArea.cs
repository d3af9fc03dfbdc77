/*
 * Converts a BoxCollider2D's rectangle into the world centres of the unit cells it covers, for
 * spawning minions; it is serializable so it can be set up in the inspector.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze
{
    [Serializable]
    public class MinionSpawnArea
    {
        public BoxCollider2D _collider;
        public EMoveDirection[] directions;
        private int _sizeX;
        private int _sizeY;
        private List<Vector2> _tiles = new List<Vector2>();

        public List<Vector2> Tiles => _tiles;

        public void InitTiles()
        {
            var size = _collider.size;
            _sizeX = (int)size.x;
            _sizeY = (int)size.y;
            Vector2 position = _collider.transform.position;
            // Size 3×2, zero offset, position (5,5) gives origin (4, 4.5) and tiles at x 4, 5, 6
            // and y 4.5, 5.5. Only the position is used, not rotation or scale.
            var origin = _collider.offset - size / 2f + Vector2.one / 2f + position;
            for (int x = 0; x < size.x; x++)
            {
                for (int y = 0; y < size.y; y++)
                {
                    // Each call appends, so calling InitTiles twice lists every tile twice.
                    _tiles.Add(new Vector2(x, y) + origin);
                }
            }
        }
    }
}
