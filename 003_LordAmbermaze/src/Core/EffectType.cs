/*
 * Lists thirty-three effect kinds. waterSplash is 0 and the default, while none has the value 8,
 * so a default EffectType is waterSplash, not none.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public enum EffectType
	{
		waterSplash,
		explosion,
		toxicSplash,
		poison,
		stink,
		teleport,
		teleport2,
		dust_puff,
		none,
		bubble_explosion,
		yellow_stink,
		blue_stink,
		laser,
		laser_point,
		half_laser,
		half_laser_start,
		green_shield,
		ressurection,
		fireball_explosion,
		fire_wave,
		fire_damage,
		one_time_instant_shield,
		lighting,
		acid_empty,
		acid,
		eye_laser,
		boss_teleport,
		boss_teleport_particles,
		acid_wave,
		explosion_medium,
		explosion_big,
		explosion_green,
		magic_apear
	}
}
