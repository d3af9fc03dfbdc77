/*
 * Switches an object on or off through one boolean call.
 */
namespace LordAmbermaze.Core.Interfaces
{
	public interface IActivatable
	{
		void SetActivate(bool activate);
	}
}
