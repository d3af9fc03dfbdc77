/*
 * Sets the slot rules for ordinary monsters. They occupy Enemy slots and move only into Empty
 * cells, so other enemies, the player and any type outside the lists also stop them. Walls, lakes,
 * pits, obstacles, half cells, entrances and lava are listed as obstacles. They can attack only
 * the player and connect only to other Enemy slots.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.InteractableSlots
{
    public class MonsterInteractableSlots : AInteractableSlots
    {
        public MonsterInteractableSlots()
        {
            SlotType = SlotType.Enemy;

            _walkThroughSlotTypes = new SlotType[]
            {
                SlotType.Empty
            };

            _obstacleSlotTypes = new SlotType[]
            {
                SlotType.Wall, SlotType.Lake, SlotType.Pit, SlotType.Obstacle, SlotType.Half, SlotType.Entrance, SlotType.Lava
            };

            _attackableSlotTypes = new SlotType[]
            {
                SlotType.Player
            };

            _connectableSlotTypes = new SlotType[]
            {
                SlotType.Enemy
            };
        }
    }
}
