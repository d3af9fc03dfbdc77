/*
 * Declares push handling: an OnPush that returns a bool and takes two callbacks, plus push
 * distance and collide vector calculations from a kick vector.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Behaviour.Push
{
	public interface IPushBehaviour
	{
		bool OnPush(Vector2Int pushVector, Action<Vector2> addToBattleGround, Action callback);
		Vector2Int CalculatePushDistance(Vector2Int kickVector);
		Vector2 CalculateCollideVector(Vector2Int kickVector);
	}
}
