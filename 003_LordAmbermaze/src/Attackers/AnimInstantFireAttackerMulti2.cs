/*
 * Keeps the parent's attack flow but always launches a travelling projectile per direction, so
 * adjacent targets are never hit instantly and noInstantAttack has no effect.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class AnimInstantFireAttackerMulti2 : AnimInstantFireAttackerMulti
    {
        protected override void AttackDirection(Vector2 fireVector)
        {
            var projectileGO = _projectileFactory.CreateProjectile(fireVector);
            var projectile = projectileGO.GetComponent<IProjectile>();
            projectile.MakeMove();
        }
    }
}
