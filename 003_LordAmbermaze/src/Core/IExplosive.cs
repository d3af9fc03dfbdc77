/*
 * Declares Hit, which takes DamageDetails, with the same signature as IBattleCollider.Hit.
 */
using LordAmbermaze.Damage;

namespace LordAmbermaze.Core
{
	public interface IExplosive
	{
		void Hit(DamageDetails damageDetails);
	}
}
