using System;
using MessagePack;
using UnityEngine;

namespace WELSANIA.Core.Depot
{
    /// <summary>
    /// The Key numbers fix each field's slot in the MessagePack binary form, so saved positions
    /// depend on them. Equality compares the floats exactly.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public struct SerializableVector2
    {
        [Key(0)]
        public float x;
        [Key(1)]
        public float y;

        public SerializableVector2(float rX, float rY)
        {
            x = rX;
            y = rY;
        }

        public override string ToString()
        {
            return String.Format("[{0}, {1}]", x, y);
        }

        public static implicit operator Vector2(SerializableVector2 rValue)
        {
            return new Vector2(rValue.x, rValue.y);
        }

        public static implicit operator SerializableVector2(Vector2 rValue)
        {
            return new SerializableVector2(rValue.x, rValue.y);
        }

        /// <summary>
        /// Drops z, e.g. for a transform's localPosition.
        /// </summary>
        public static explicit operator SerializableVector2(Vector3 rValue)
        {
            return new SerializableVector2(rValue.x, rValue.y);
        }

        public static bool operator ==(SerializableVector2 lhs, SerializableVector2 rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y;
        }

        public static bool operator !=(SerializableVector2 lhs, SerializableVector2 rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return obj is SerializableVector2 other && this == other;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }
    }
}
