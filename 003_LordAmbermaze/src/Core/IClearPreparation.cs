/*
 * Declares a single parameterless ClearPrepareAttack call.
 */
namespace LordAmbermaze.Core
{
	public interface IClearPreparation
	{
		void ClearPrepareAttack();
	}
}
