/*
 * Gives ground projectiles their own blocking tags: besides walls and other projectiles they stop
 * at pits and lakes, and entrances are not in this set.
 */
using System.Collections.Generic;
using LordAmbermaze.Core;

namespace LordAmbermaze.Physics
{
    public class GroundProjectileCollider : ProjectileCollider
    {
        protected override HashSet<string> obstacles => _obstacles;
        
        private static readonly HashSet<string> _obstacles = new HashSet<string>
        {    
            "wall",
            Tags.Projectile,
            "Pit",
            "Lake",
            "Half"
        } ;
    }
}
