/*
 * Declares a challenge description set by type, with fail, deactivate and dynamic-text update
 * calls.
 */
namespace LordAmbermaze.Challenges
{
	public interface IChallengeDescriptor
	{
		void Init(ChallengeType challengeType);
		void OnFail();
		void Deactivate();
		void UpdateDynamicPart(string str);
	}
}
