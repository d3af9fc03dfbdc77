/*
 * Declares a single parameterless Clear call.
 */
namespace LordAmbermaze.Core
{
	public interface IClearable
	{
		void Clear();
	}
}
