/*
 * Declares a single parameterless PrepareAttack call.
 */
namespace LordAmbermaze.Core
{
	public interface IPrepareAttack
	{
		void PrepareAttack();
	}
}
