/*
 * Declares an attack pattern whose Attack returns a bool and whose difficulty can be set.
 */
namespace LordAmbermaze.Behaviour
{
	public interface IAttackPattern
	{
		bool Attack();
		void SetAttackDifficulty(AttackDifficulty difficulty);
	}
}
