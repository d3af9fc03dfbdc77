/*
 * Declares a single parameterless UnDisarm call, the counterpart of IDisarm.
 */
namespace LordAmbermaze.Behaviour
{
	public interface IUnDisarm
	{
		void UnDisarm();
	}
}
