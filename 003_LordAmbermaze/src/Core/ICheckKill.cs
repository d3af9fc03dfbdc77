/*
 * Declares a single HitWillkill query with the same signature as IBattleCollider.HitWillkill.
 */
using UnityEngine;
using LordAmbermaze.Damage;

namespace LordAmbermaze.Core
{
	public interface ICheckKill
	{
		bool HitWillkill(DamageDetails damage);
	}
}
