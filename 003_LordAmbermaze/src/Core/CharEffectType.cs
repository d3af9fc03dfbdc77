/*
 * Has a single member, AddAttack, which is therefore also its default value.
 */
namespace LordAmbermaze.Core
{
	public enum CharEffectType
	{
		AddAttack
	}
}
