/*
 * Lists attack difficulty levels. none comes first, so it is the default value.
 */
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public enum AttackDifficulty
	{
		none,
		easy,
		medium,
		hard
	}
}
