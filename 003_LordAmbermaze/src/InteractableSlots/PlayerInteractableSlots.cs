using LordAmbermaze.Core;

namespace LordAmbermaze.InteractableSlots
{
    /// <summary>
    /// The hero walks onto floor of any kind, water, pits and lava included, and through exits. It
    /// strikes monsters and breakable things; walls and halves stop it.
    /// </summary>
    public class PlayerInteractableSlots : AInteractableSlots
    {
        public PlayerInteractableSlots()
        {
            SlotType = SlotType.Player;
            _walkThroughSlotTypes = new[]
            {
                SlotType.Empty, SlotType.Lake, SlotType.Pit, SlotType.Lava, SlotType.Entrance, SlotType.Projectile
            };
            _obstacleSlotTypes = new[] { SlotType.Wall, SlotType.Half };
            _attackableSlotTypes = new[] { SlotType.Enemy, SlotType.Obstacle, SlotType.DestructibleObject };
            _connectableSlotTypes = new SlotType[] { };
            AttackObstacles = false;
        }
    }
}
