/*
 * Lists unit sides. Enemy is 0 and the default, and None is 3, which is why IBattleCollider.Init
 * names None explicitly as its default.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public enum Group
	{
		Enemy,
		Ally,
		Neutral,
		None
	}
}
