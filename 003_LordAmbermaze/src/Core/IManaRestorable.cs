/*
 * Has the same shape as IRestoreManaAdapter, but its check is named IsNotFullMana.
 */
namespace LordAmbermaze.Core
{
	public interface IManaRestorable
	{
		void RestoreMana(int amount);
		bool IsNotFullMana();
	}
}
