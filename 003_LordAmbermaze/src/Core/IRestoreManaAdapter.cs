/*
 * Declares RestoreMana by an int amount and NotFullMana. Compare IManaRestorable.
 */
namespace LordAmbermaze.Core
{
	public interface IRestoreManaAdapter
	{
		void RestoreMana(int amount);
		bool NotFullMana();
	}
}
