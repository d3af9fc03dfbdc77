/*
 * Caps each hit without absorbing it: with a cap of 1, a 3-damage hit becomes 1, and returning
 * false lets the hit go on.
 */
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
	public class ReducedDamageResistance : IResistance
	{
		public ShieldType Type => ShieldType.Passive;

		int _maxDamage = 1;
		public ReducedDamageResistance(int maxDamage)
		{
			_maxDamage = maxDamage;
		}

		public bool OnGetHit(ref DamageDetails damageDetails)
		{
			if (damageDetails.Amount > _maxDamage)
			{ 
				damageDetails.SetDamage(_maxDamage);
			}
			return false;
		}
	}
}
