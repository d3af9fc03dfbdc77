/*
 * Declares a condition set up with its Challenge, its type, and UnityAction callbacks for failure
 * and success.
 */
using UnityEngine.Events;

namespace LordAmbermaze.Challenges.Conditions
{
	public interface IChallengeCondition
	{
		void Init(Challenge manager, ChallengeType challengeType, UnityAction failed, UnityAction succeed);
	}
}
