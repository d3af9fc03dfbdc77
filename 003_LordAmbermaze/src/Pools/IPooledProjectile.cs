/*
 * Lets the ProjectilePool reach a projectile's GameObject and pass itself through Init.
 */
using LordAmbermaze.Pools;
using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    public interface IPooledProjectile
    {
        GameObject GetObj { get; }
        void Init(ProjectilePool projectilePool);
    }
}
