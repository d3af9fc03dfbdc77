/*
 * Declares a single parameterless MakeDestroy call.
 */
namespace LordAmbermaze.Core
{
	public interface IDestructible
	{
		void MakeDestroy();
	}
}
