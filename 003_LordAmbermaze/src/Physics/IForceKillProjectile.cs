using LordAmbermaze.Core;

namespace LordAmbermaze.Physics
{
    /// <summary>
    /// Ends a projectile's flight at once, striking the given collider if there is one.
    /// </summary>
    public interface IForceKillProjectile
    {
        void Collide(IBattleCollider collider = null);
    }
}
