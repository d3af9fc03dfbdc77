/*
 * Declares a CustomUpdate call and a Deactivate call.
 */
namespace LordAmbermaze.Core
{
	public interface ISelector
	{
		void CustomUpdate();
		void Deactivate();
	}
}
