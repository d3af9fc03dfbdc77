/*
 * Converts between world positions and integer grid coordinates; a position is shifted by half a
 * unit and rounded, and CoordToPos maps a coordinate back by subtracting that half unit.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
    public static class CoordinateUtils
    {
        private static readonly Vector2 _deltaVector = Vector2.one / 2;


        public static Vector2 PosToCoord(Vector2 position)
        {
            // Example: (2.3, 4.7) becomes (2.8, 5.2) and rounds to (3, 5), which CoordToPos maps
            // to (2.5, 4.5).
            var pos = position + _deltaVector;
            return new Vector2(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));
        }
        public static Vector2 CoordToPos(Vector2 coordinate)
        {
            return coordinate - _deltaVector;
        }

        
    }
}
