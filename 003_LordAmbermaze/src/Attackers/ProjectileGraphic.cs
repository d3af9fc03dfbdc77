using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// Turns the projectile so that its graphic, drawn facing right, points along the flight.
    /// </summary>
    public class ProjectileGraphic : MonoBehaviour
    {
        public void SetDirection(Vector2 direction)
        {
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }
    }
}
