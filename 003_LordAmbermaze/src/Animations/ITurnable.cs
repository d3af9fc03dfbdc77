using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// Turns a graphic to face a direction.
    /// </summary>
    public interface ITurnable
    {
        void Turn(Vector2 direction);
    }
}
