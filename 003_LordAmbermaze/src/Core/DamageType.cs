/*
 * Lists damage categories. Common comes first and is therefore the default.
 */
namespace LordAmbermaze.Core
{
	public enum DamageType
	{
		Common,
		Explosion,
		Spikes,
		Projectile,
		Arrow,
		Lava,
		BossDamage,
		Laser,
		Toxic,
		Poison,
		Electricity,
		SelfExplosion
	}
}
