/*
 * Lists projectile kinds. arrow is 0 and the default.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public enum ProjectileType
	{
		arrow,
		fireball,
		char_arrow,
		red_arrow,
		cactus_head,
		fire_cell,
		carrot,
		bomber_projectile,
		char_throuh_arrow
	}
}
