/*
 * Lists drop sources. none is fourth, with value 3, so the default is box, not none.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public enum DropSource
	{
		box,
		monsterApple,
		monster,
		none,
		monsterMana
	}
}
