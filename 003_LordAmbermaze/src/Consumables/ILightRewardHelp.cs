/*
 * Declares a single parameterless ClaimReward call.
 */
namespace LordAmbermaze.Consumables
{
	public interface ILightRewardHelp
	{
		void ClaimReward();
	}
}
