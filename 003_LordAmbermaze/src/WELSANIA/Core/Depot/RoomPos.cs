/*
 * Defines MessagePack-serializable value keys for locating things in the dungeon. RoomPosition
 * identifies a room by biome, level and coordinate, and ItemPosition pairs such a room with a
 * position inside it. Both compare member by member and hash the same members as a tuple, so equal
 * values hash equally and can act as dictionary or set keys.
 */
using MessagePack;
using System;

namespace WELSANIA.Core.Depot
{
    /// <summary>
    /// 던전에 위치한 아이템의 위치
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public struct ItemPosition : IEquatable<ItemPosition>
    {
        /// <summary>
        /// Key indices fix the MessagePack field order, so renumbering them stops earlier
        /// serialized data from reading back correctly.
        /// </summary>
        [Key(0)]
        public RoomPosition RoomPosition { get; set; }

        [Key(1)]
        public SerializableVector2 Position { get; set; }

        public ItemPosition(RoomPosition roomPos, SerializableVector2 position)
        {
            RoomPosition = roomPos;
            Position = position;
        }

        public override int GetHashCode() => (RoomPosition, Position).GetHashCode();

        public bool Equals(ItemPosition p)
        {
            // For a struct the type check always passes, so equality comes from the RoomPosition
            // and SerializableVector2 equality operators.
            return ((GetType() == p.GetType()) && (RoomPosition == p.RoomPosition) && (Position == p.Position));
        }

        public static bool operator ==(ItemPosition lhs, ItemPosition rhs)   // equality
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(ItemPosition lhs, ItemPosition rhs)   // inequality
        {
            return !(lhs == rhs);
        }
    }

    [Serializable]
    [MessagePackObject]
    public struct RoomPosition
    {
        /// <summary>
        /// Same rule as in ItemPosition: these key indices define the serialized layout.
        /// </summary>
        [Key(0)]
        public int Biom;

        [Key(1)]
        public int Level;

        [Key(2)]
        public SerializableVector2 Pos;

        public RoomPosition(int biom, int level, SerializableVector2 pos)
        {
            Biom = biom;
            Level = level;
            Pos = pos;
        }

        public override int GetHashCode() => (Biom, Level, Pos).GetHashCode();
    
        public bool Equals(RoomPosition p)
        {
            return ((GetType() == p.GetType()) && (Biom == p.Biom) && (Level == p.Level) && (Pos == p.Pos));
        }

        public static bool operator ==(RoomPosition lhs, RoomPosition rhs)   // equality
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(RoomPosition lhs, RoomPosition rhs)   // inequality
        {
            return !(lhs == rhs);
        }
    }
}
