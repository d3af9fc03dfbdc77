using UnityEngine;

namespace LordAmbermaze.Teleport
{
    /// <summary>
    /// A checkpoint teleport of a room, at its place in the room.
    /// </summary>
    public interface ITeleportCell
    {
        Vector2 GetPos { get; }
    }
}
