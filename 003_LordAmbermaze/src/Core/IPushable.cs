/*
 * Takes a push along an integer grid direction, with a callback.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IPushable
	{
		void Push(Vector2Int pushDirection, Action callback, bool noPushDelay);
	}
}
