/*
 * Declares OnConnectionMove, which receives a Vector2 move vector.
 */
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public interface IBehaviourConnection
	{
		void OnConnectionMove(Vector2 moveVector);
	}
}
