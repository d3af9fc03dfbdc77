/*
 * Lists challenge kinds with explicit values. LimitedAttacks follows LimitedArrows = 3, so it is
 * 4, and ReachChestWithSteps is 5.
 */
using UnityEngine;

namespace LordAmbermaze.Challenges
{
	public enum ChallengeType
	{
		NoAttack = 0,
		NoTakeDamage = 1,
		KillWithSteps = 2,
		ReachChestWithSteps = 5,
		LimitedArrows = 3,
		LimitedAttacks
	}
}
