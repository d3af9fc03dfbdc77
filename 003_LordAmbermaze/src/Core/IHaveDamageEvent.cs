/*
 * Exposes OnHit as a read-write delegate property, not an event, so callers can assign it or
 * invoke it directly.
 */
using System;
using LordAmbermaze.Damage;

namespace LordAmbermaze.Core
{
	public interface IHaveDamageEvent
	{
		Action<DamageDetails> OnHit { get; set; }
	}
}
