/*
 * Lists object effects. fall comes first and is therefore the default.
 */
namespace LordAmbermaze.Core
{
	public enum ObjectEffectType
	{
		fall,
		restore_after_fall,
		teleport,
		teleportArrival,
		rise,
		teleport2,
		teleport3
	}
}
