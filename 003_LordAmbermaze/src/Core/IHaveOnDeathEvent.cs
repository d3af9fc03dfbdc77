/*
 * Declares a single parameterless OnDeathEvent call, with no Init.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IHaveOnDeathEvent
	{
		void OnDeathEvent();
	}
}
