/*
 * Declares OnDeathEvent and Init with a transform. The Handler variant adds a bool parameter.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IHaveOnDeathDamageEvent
	{
		void OnDeathEvent();
		void Init(Transform moveTransform);
	}
}
