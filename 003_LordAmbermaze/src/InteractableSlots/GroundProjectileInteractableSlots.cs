/*
 * Sets up the slot rules for a ground projectile: it passes through every listed terrain and unit
 * type and attacks nearly all of them, with nothing listed as an obstacle or connection.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.InteractableSlots
{
    public class GroundProjectileInteractableSlots : AInteractableSlots
    {
        public GroundProjectileInteractableSlots()
        {
            SlotType = SlotType.Projectile;
            _walkThroughSlotTypes = new[] { SlotType.Empty, SlotType.Enemy, SlotType.Player, SlotType.Wall, SlotType.Lake,
                SlotType.Pit, SlotType.DestructibleObject, SlotType.Obstacle, SlotType.Half, SlotType.Entrance, SlotType.Lava };
            // No slot type is an obstacle for it.
            _obstacleSlotTypes = new SlotType[] { };
            // Empty is the only pass-through type it does not attack.
            _attackableSlotTypes = new[] { SlotType.Player, SlotType.Enemy, SlotType.Wall, SlotType.DestructibleObject,
                SlotType.Obstacle, SlotType.Lake, SlotType.Pit, SlotType.Half, SlotType.Entrance, SlotType.Lava };
            _connectableSlotTypes = new SlotType[] { };
            AttackObstacles = true;
        }
    }
}
