/*
 * A monster that differs only by using flying-monster interactable slots.
 */
using LordAmbermaze.InteractableSlots;

namespace LordAmbermaze.Monsters
{
    public class FlyingMonster : Monster
    {
        protected override AInteractableSlots InteractableSlots { get; } = new FlyingMonsterInteractableSlots();
    }
}
