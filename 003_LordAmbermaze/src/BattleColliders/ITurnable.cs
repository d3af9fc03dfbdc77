/*
 * Declares an internal OnTurnFinish callback, separate from the ITurnable in Projectiles.
 */
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
	internal interface ITurnable
	{
		void OnTurnFinish();
	}
}
