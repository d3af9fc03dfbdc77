/*
 * Declares IsCleared, a single bool query.
 */
namespace LordAmbermaze.Core
{
	public interface IPreventGoNext
	{
		bool IsCleared();
	}
}
