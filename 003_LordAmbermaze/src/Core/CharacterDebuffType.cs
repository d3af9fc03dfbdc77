/*
 * Lists the kinds an ICharacterDebuff reports: Stun, Posion and Vulnerable.
 */
namespace LordAmbermaze.Core
{
	public enum CharacterDebuffType
	{
		Stun,
		Posion,
		Vulnerable
	}
}
