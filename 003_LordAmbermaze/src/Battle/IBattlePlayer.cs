/*
 * Declares a battle player whose Init takes the battle manager and returns an IBattleCollider.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Battle
{
	public interface IBattlePlayer
	{
		IBattleCollider Init(IBattleManager battleManager);
		Vector2 CurrentPos { get; }
	}
}
