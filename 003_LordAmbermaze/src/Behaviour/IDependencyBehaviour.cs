/*
 * Declares a setter that takes a monster GameObject to control.
 */
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public interface IDependencyBehaviour
	{
		void SetControlMonster(GameObject monsterObj);
	}
}
