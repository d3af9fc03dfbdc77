/*
 * Declares Heal by an int amount and IsDamaged, the same members as IHealable.
 */
namespace LordAmbermaze.Core
{
	public interface IHealAdapter
	{
		void Heal(int amount);
		bool IsDamaged();
	}
}
