/*
 * Declares a single parameterless OnCustomDestroy call.
 */
namespace LordAmbermaze.Core
{
	public interface IDestroyConnector
	{
		void OnCustomDestroy();
	}
}
