/*
 * Lists four armor kinds: ring, amulet, boots and potion.
 */
namespace LordAmbermaze.Core
{
	public enum ArmorType
	{
		ring,
		amulet,
		boots,
		potion
	}
}
