/*
 * Declares a single parameterless Disarm call, paired with IUnDisarm.
 */
namespace LordAmbermaze.Behaviour
{
	public interface IDisarm
	{
		void Disarm();
	}
}
