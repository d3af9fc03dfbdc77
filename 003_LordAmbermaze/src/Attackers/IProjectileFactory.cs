using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// Creates the projectiles of one shooter. delta shifts the start cell from the shooter.
    /// </summary>
    public interface IProjectileFactory
    {
        void Init(IBattleManager battleManager, Transform moveTransform);
        GameObject CreateProjectile(Vector2 fireVector, Vector2 delta = default);
    }
}
