using UnityEngine;

namespace LordAmbermaze.ScenesManagement
{
    /// <summary>
    /// A cave passage of a room: its place, the way the hero steps out of it, and its id among the
    /// passages it connects to.
    /// </summary>
    public interface ICaveCell
    {
        Vector2 GetPos { get; }
        Vector2Int ExitDirection { get; }
        int GetId { get; }
    }
}
