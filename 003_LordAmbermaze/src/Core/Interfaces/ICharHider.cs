/*
 * Shows or hides a character through two separate calls.
 */
namespace LordAmbermaze.Core.Interfaces
{
	public interface ICharHider
	{
		void Show();
		void Hide();
	}
}
