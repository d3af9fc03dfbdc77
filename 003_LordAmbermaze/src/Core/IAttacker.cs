/*
 * Declares an attacker set up with the battle manager and a transform. Attack is overloaded for a
 * direction with an optional callback or for a target collider.
 */
using System;
using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IAttacker
	{
		void Attack(Vector2 attakDirection, Action onAttackMoment = null);
		void Init(IBattleManager battleManager, Transform moveTransform);
		void Attack(IBattleCollider charCollider);
	}
}
