/*
 * Lists three interactible kinds: gateLock, kickable and poke.
 */
namespace LordAmbermaze.Core
{
	public enum InteractibleType
	{
		gateLock,
		kickable,
		poke
	}
}
