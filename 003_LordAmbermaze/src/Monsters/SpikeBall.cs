/*
 * A Monster whose interactable slots come from its own SpikeBallInteractableSlots instance.
 */
using LordAmbermaze.InteractableSlots;

namespace LordAmbermaze.Monsters
{
	public class SpikeBall : Monster
	{
		protected override AInteractableSlots InteractableSlots { get; } = new SpikeBallInteractableSlots();
	}
}
