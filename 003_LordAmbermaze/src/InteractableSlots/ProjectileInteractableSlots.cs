/*
 * Sets the slot rules for projectiles, which occupy Projectile slots. They can pass through every
 * listed cell type, walls and pits included. They have no obstacle or connectable types. Player,
 * Enemy, Wall, DestructibleObject and Obstacle cells are also attackable, so whatever the
 * projectile passes through can be hit.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.InteractableSlots
{
    public class ProjectileInteractableSlots : AInteractableSlots
    {
        public ProjectileInteractableSlots()
        {
            SlotType = SlotType.Projectile;

            _walkThroughSlotTypes = new SlotType[]
            {
                SlotType.Empty,
                SlotType.Enemy,
                SlotType.Player,
                SlotType.Wall,
                SlotType.Lake,
                SlotType.Pit,
                SlotType.DestructibleObject,
                SlotType.Obstacle,
                SlotType.Half,
                SlotType.Entrance,
                SlotType.Lava
            };

            _obstacleSlotTypes = new SlotType[]
            {
            };

            _attackableSlotTypes = new SlotType[]
            {
                SlotType.Player, SlotType.Enemy, SlotType.Wall, SlotType.DestructibleObject, SlotType.Obstacle
            };

            _connectableSlotTypes = new SlotType[]
            {
            };

            // Set true here, together with Obstacle in the attackable list.
            AttackObstacles = true;
        }
    }
}
