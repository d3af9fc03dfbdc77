using UnityEngine;

namespace LordAmbermaze.Obstacles
{
    /// <summary>
    /// A wall with spikes on some sides: a push toward such a side hurts the pushed unit.
    /// </summary>
    public interface IEdgyWall
    {
        bool IsEdgyDirection(Vector2 direction);
    }
}
