/*
 * Declares Heal by an int amount and IsDamaged, the same members as IHealAdapter.
 */
namespace LordAmbermaze.Core
{
	public interface IHealable
	{
		void Heal(int amount);
		bool IsDamaged();
	}
}
