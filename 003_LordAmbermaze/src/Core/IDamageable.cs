/*
 * Declares GetHit, which receives DamageDetails by value.
 */
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IDamageable
	{
		void GetHit(DamageDetails damage);
	}
}
