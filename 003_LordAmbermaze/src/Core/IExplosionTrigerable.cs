/*
 * Declares an internal Trigger call with the same shape as ITrigerable.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	internal interface IExplosionTrigerable
	{
		void Trigger();
	}
}
