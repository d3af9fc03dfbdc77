/*
 * Sets up the slot rules for a cone ball occupying an enemy slot: the constructor fills the
 * inherited lists of slot types it passes through, is blocked by, attacks and connects to.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.InteractableSlots
{
    public class ConeBallInteractableSlots : AInteractableSlots
    {
        public ConeBallInteractableSlots()
        {
            SlotType = SlotType.Enemy;
            _walkThroughSlotTypes = new[] { SlotType.Empty, SlotType.Lake, SlotType.Pit };
            _obstacleSlotTypes = new[] { SlotType.Wall, SlotType.Half, SlotType.Entrance, SlotType.Lava };
            _attackableSlotTypes = new[] { SlotType.Player, SlotType.Enemy };
            _connectableSlotTypes = new[] { SlotType.Enemy, SlotType.Projectile };
            // Obstacle slots are not attacked by a cone ball.
            AttackObstacles = false;
        }
    }
}
