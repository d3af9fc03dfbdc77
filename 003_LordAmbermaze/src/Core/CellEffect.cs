/*
 * Lists cell effects. Drown is an alias equal to drown, and both are 0.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public enum CellEffect
	{
		drown,
		fall,
		toxicDrown,
		teleport,
		teleportArrival,
		Drown = drown,
	}
}
