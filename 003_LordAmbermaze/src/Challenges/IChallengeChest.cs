/*
 * Declares chest reactions to challenge success or failure, plus matching Init calls.
 */
namespace LordAmbermaze.Challenges
{
	public interface IChallengeChest
	{
		void OnSuccess();
		void OnFail();
		void InitFail();
		void InitSucess();
	}
}
