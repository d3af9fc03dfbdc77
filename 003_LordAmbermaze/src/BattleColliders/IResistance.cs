using System;
using LordAmbermaze.Damage;

namespace LordAmbermaze.BattleColliders
{
	public interface IResistance
	{
		ShieldType Type { get; }
		/// <summary>
		/// ref lets the resistance alter the damage details that the caller continues with.
		/// </summary>
		bool OnGetHit(ref DamageDetails damageDetails);
		/// <summary>
		/// Whether OnGetHit would absorb the hit, for a query that must not use the resistance up.
		/// </summary>
		bool WouldAbsorb(DamageDetails damageDetails) => OnGetHit(ref damageDetails);
	}
}
