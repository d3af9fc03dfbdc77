/*
 * Sets up the slot rules for a destructible object, which registers itself as an Obstacle slot
 * rather than DestructibleObject; the constructor fills the inherited pass-through, obstacle,
 * attack and connect lists.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.InteractableSlots
{
    public class DestructibleObjectInteractableSlots : AInteractableSlots
    {
        public DestructibleObjectInteractableSlots()
        {
            SlotType = SlotType.Obstacle;
            // Enemies and the player do not block it, while lake and pit slots do.
            _walkThroughSlotTypes = new[] { SlotType.Empty, SlotType.Enemy, SlotType.Player };
            _obstacleSlotTypes = new[]
                { SlotType.Wall, SlotType.Lake, SlotType.Pit, SlotType.Half, SlotType.Lava };
            _attackableSlotTypes = new[] { SlotType.Player, SlotType.Enemy };
            _connectableSlotTypes = new[] { SlotType.Enemy };
            AttackObstacles = false;
        }
    }
}
