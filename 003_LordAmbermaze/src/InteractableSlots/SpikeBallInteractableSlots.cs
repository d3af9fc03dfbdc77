using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.InteractableSlots
{
    /// <summary>
    /// Sets the slot rules for spike balls. They occupy Enemy slots like monsters but can pass
    /// through Empty, Enemy and Player cells, and they can attack players and enemies. Walls,
    /// water, pits, half cells, entrances and lava block them.
    /// </summary>
    public class SpikeBallInteractableSlots : AInteractableSlots
    {
        public SpikeBallInteractableSlots()
        {
            SlotType = SlotType.Enemy;

            _walkThroughSlotTypes = new SlotType[]
            {
                SlotType.Empty, SlotType.Enemy, SlotType.Player
            };

            _obstacleSlotTypes = new SlotType[]
            {
                SlotType.Wall, SlotType.Lake, SlotType.Pit, SlotType.Half, SlotType.Entrance, SlotType.Lava
            };

            _attackableSlotTypes = new SlotType[]
            {
                SlotType.Player, SlotType.Enemy
            };

            // Unlike monsters, spike balls also connect to Projectile slots.
            _connectableSlotTypes = new SlotType[]
            {
                SlotType.Enemy, SlotType.Projectile
            };

            // Obstacle appears in none of these lists, and obstacle attacks are turned off.
            AttackObstacles = false;
        }
    }
}
