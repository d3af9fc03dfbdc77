using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;

namespace LordAmbermaze.InteractableSlots
{
    /// <summary>
    /// The rules of one kind of unit: the slot it fills and, for the slots of the cells ahead, which
    /// it walks through, which stop it, which it attacks and which it waits on (connects to).
    /// </summary>
    public abstract class AInteractableSlots
    {
        public SlotType SlotType { get; set; }

        protected SlotType[] _walkThroughSlotTypes = new SlotType[] { };
        protected SlotType[] _obstacleSlotTypes = new SlotType[] { };
        protected SlotType[] _attackableSlotTypes = new SlotType[] { };
        protected SlotType[] _connectableSlotTypes = new SlotType[] { };

        /// <summary>
        /// When set, an attackable slot is attacked even if the same cell also stops the unit.
        /// </summary>
        public bool AttackObstacles { get; protected set; }

        public IEnumerable<SlotType> WalkThroughSlotTypes => _walkThroughSlotTypes;
        public IEnumerable<SlotType> ObstacleSlotTypes => _obstacleSlotTypes;

        public bool HaveWalkThroughSlot(SlotType slotType) => _walkThroughSlotTypes.Contains(slotType);
        public bool HaveObstacleSlot(SlotType slotType) => _obstacleSlotTypes.Contains(slotType);
        public bool HaveAttackableSlot(SlotType slotType) => _attackableSlotTypes.Contains(slotType);
        public bool HaveConnectableSlot(SlotType slotType) => _connectableSlotTypes.Contains(slotType);
    }
}
