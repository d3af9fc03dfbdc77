/*
 * Declares an internal Trigger call with the same shape as IExplosionTrigerable.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	internal interface ITrigerable
	{
		void Trigger();
	}
}
