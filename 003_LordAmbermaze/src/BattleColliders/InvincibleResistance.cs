/*
 * Resistance that absorbs every hit and has no turn logic, so it stays until something removes it.
 */
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
	public class InvincibleResistance : IResistance
	{
		private bool ignoreFullDamage = true;
		public ShieldType Type => ShieldType.InvincibleResistance;

		public bool OnGetHit(ref DamageDetails damageDetails)
		{
			return ignoreFullDamage;
		}
	}
}
