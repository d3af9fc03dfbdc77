/*
 * Declares two push moves, collide and edgy wall, which share a direction, a battleground callback
 * and a completion callback.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Behaviour.Push
{
	public interface IPushMover
	{
		void PushCollide(Vector2Int pushDirection, Action<Vector2> addToBattleGround, Action callback);
		void PushEdgyWall(Vector2Int pushDirection, Action<Vector2> addToBattleGround, Action callback);
	}
}
