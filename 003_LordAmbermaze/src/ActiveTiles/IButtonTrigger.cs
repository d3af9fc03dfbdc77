/*
 * Declares two parameterless, void callbacks: OnTrigger and OffTrigger.
 */
namespace LordAmbermaze.ActiveTiles
{
	public interface IButtonTrigger
	{
		void OnTrigger();
		void OffTrigger();
	}
}
