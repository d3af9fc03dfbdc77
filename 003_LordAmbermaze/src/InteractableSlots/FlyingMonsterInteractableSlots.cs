/*
 * Sets up the slot rules for a flying monster in an enemy slot, filling the inherited lists in its
 * constructor.
 */
using LordAmbermaze.Core;
using UnityEngine;
using LordAmbermaze.Battle;

namespace LordAmbermaze.InteractableSlots
{
    public class FlyingMonsterInteractableSlots : AInteractableSlots
    {
        public FlyingMonsterInteractableSlots()
        {
            this.SlotType = SlotType.Enemy;
            // Lake, pit and lava are all passable here, whereas the cone ball treats lava as an
            // obstacle.
            this._walkThroughSlotTypes = new[] { SlotType.Empty, SlotType.Lake, SlotType.Pit, SlotType.Lava };
            this._obstacleSlotTypes = new[] { SlotType.Wall, SlotType.Obstacle, SlotType.Half, SlotType.Entrance };
            this._attackableSlotTypes = new[] { SlotType.Player };
            // AttackObstacles is not assigned here, so it keeps the base class's value.
            this._connectableSlotTypes = new[] { SlotType.Enemy};
        }
    }
}
