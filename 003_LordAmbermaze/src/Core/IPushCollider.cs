/*
 * Declares Push with an integer direction and a required callback, unlike the optional callback of
 * IBattleCollider.Push.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IPushCollider
	{
		void Push(Vector2Int pushDirection, Action callback);
	}
}
