/*
 * Grid helpers for 2D vectors. They convert between cell-centre positions at half-integer
 * coordinates and integer cell indices, snap points to the nearest centre, turn vectors by 90
 * degrees per move direction, and reflect them across an axis. A length and unit step measured by
 * the larger absolute component round it out.
 */
using System.Collections.Generic;

using UnityEngine;

namespace WELSANIA.Core
{
    public static class Vector2Extension
    {
        public static Vector2 Normalized(this Vector3 v)
        {
            return Normalized((Vector2)v);
        }

        public static Vector2 Normalized(this Vector2 v)
        {
            // Snaps each coordinate to the nearest half-integer centre: 2.3 becomes
            // RoundToInt(1.8) + 0.5 = 2.5.
            Vector2 half = Vector2.one / 2f;
            return new Vector2(Mathf.RoundToInt(v.x - half.x) + half.x,
                Mathf.RoundToInt(v.y - half.y) + half.y);
        }
        
        /// <summary>
        /// Angles are degrees about Z, where positive turns counterclockwise; a direction missing
        /// from this table makes RotateInt throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<EMoveDirection, float> rotateDict;

        static Vector2Extension()
        {
            rotateDict = new Dictionary<EMoveDirection, float>()
            {
                { EMoveDirection.Left, 90f },
                { EMoveDirection.Right, -90f },
                { EMoveDirection.Up, 0f },
                { EMoveDirection.Down, 0f },
                { EMoveDirection.Clockwise, -90f },
                { EMoveDirection.Counterclockwise, 90f },
            };
        }

        /// <summary>
        /// Left and Right, like Counterclockwise and Clockwise, turn the vector by 90 degrees; Up and
        /// Down leave it unchanged. Rounding removes float error, e.g. (1, 0) turned Left gives (0, 1).
        /// </summary>
        public static Vector2 RotateInt(this Vector2 v, EMoveDirection direction)
        {
            float angle = rotateDict[direction];
            Vector2 rotatedV = Quaternion.Euler(0, 0, angle) * v;
            return new Vector2(Mathf.RoundToInt(rotatedV.x), Mathf.RoundToInt(rotatedV.y));
        }
        
        public static Vector2Int ToVector2Int(this Vector2 v)
        {
            Vector2 half = Vector2.one / 2f;
            // Inverse of ToPosition: cell 3 maps to 2.5 there, and 2.5 + 0.5 rounds back to 3.
            // Mathf.RoundToInt sends an exact .5 to the even integer.
            return new Vector2Int(Mathf.RoundToInt(v.x + half.x),
                Mathf.RoundToInt(v.y + half.y));
        }

        public static Vector2Int ToInt2(this Vector2 v)
        {
            // Plain rounding with no half-cell offset.
            return new Vector2Int(Mathf.RoundToInt(v.x),
                Mathf.RoundToInt(v.y));
        }

        public static Vector2 ReflectX(this Vector2 v)
        {
            return new Vector2(-v.x, v.y);
        }
        
        public static Vector2 ReflectY(this Vector2 v)
        {
            return new Vector2(v.x, -v.y);
        }

        public static Vector2 ToPosition(this Vector2Int v)
        {
            Vector2 half = Vector2.one / 2f;
            return new Vector2(v.x - half.x, v.y - half.y);
        }

        public static Vector2Int ToVector2Int(this Vector3 v)
        {
            return ToVector2Int((Vector2)v);
        }

        public static int IntLength(this Vector2 v)
        {
            // Larger absolute component, truncated: (2.7, -1) gives 2.
            return (int)Mathf.Max(Mathf.Abs(v.x), Mathf.Abs(v.y));
        }

        public static int IntLength(this Vector2Int v)
        {
            return Mathf.Max(Mathf.Abs(v.x), Mathf.Abs(v.y));
        }

        public static Vector2 Direction(this Vector2 v)
        {
            if (v == Vector2.zero)
                return Vector2.zero;
            // Dividing by that length gives steps such as (3, 0) to (1, 0) and (2, 2) to (1, 1);
            // the zero vector is returned unchanged before any division.
            return v / v.IntLength();
        }
    }
}
