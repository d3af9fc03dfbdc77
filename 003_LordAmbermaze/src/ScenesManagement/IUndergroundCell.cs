using UnityEngine;

namespace LordAmbermaze.ScenesManagement
{
    /// <summary>
    /// The exit of an underground pass: its place, the way the hero steps out of it, and what
    /// happens when he leaves through it.
    /// </summary>
    public interface IUndergroundCell
    {
        Vector2 GetPos { get; }
        Vector2Int ExitDirection { get; }
        void OnExit();
    }
}
