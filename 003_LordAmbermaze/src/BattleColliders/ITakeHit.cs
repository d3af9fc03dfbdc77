/*
 * Declares an Active flag and a hit handler. The ref parameter lets an implementer replace the
 * caller's DamageDetails.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
	public interface ITakeHit
	{
		bool Active { get; }
		void OnGetHit(ref DamageDetails damageDetails);
	}
}
