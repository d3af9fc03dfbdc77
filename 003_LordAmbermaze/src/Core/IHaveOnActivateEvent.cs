/*
 * Declares a single parameterless OnActivateEvent call.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IHaveOnActivateEvent
	{
		void OnActivateEvent();
	}
}
