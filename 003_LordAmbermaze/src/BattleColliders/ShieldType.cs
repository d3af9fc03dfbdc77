/*
 * Lists three shield kinds, the value an IResistance reports as its Type.
 */
namespace LordAmbermaze.BattleColliders
{
	public enum ShieldType
	{
		TurnsFullResistance,
		InvincibleResistance,
		Passive
	}
}
