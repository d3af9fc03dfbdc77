/*
 * Declares an internal, parameterless OnTurnStart callback.
 */
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
	internal interface ITurnStarter
	{
		void OnTurnStart();
	}
}
