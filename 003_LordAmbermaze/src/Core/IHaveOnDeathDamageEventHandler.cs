/*
 * Matches IHaveOnDeathDamageEvent, except that OnDeathEvent takes a bool handler flag.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IHaveOnDeathDamageEventHandler
	{
		void OnDeathEvent(bool handler);
		void Init(Transform moveTransform);
	}
}
