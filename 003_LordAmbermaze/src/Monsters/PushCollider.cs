/*
 * Forwards pushes that reach this collider to the IPushable found on this object or a parent.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
	public class PushCollider : MonoBehaviour, IPushCollider
	{
		private IPushable _pushable;

		private void Awake()
		{
			_pushable = GetComponentInParent<IPushable>();
		}

		public void Push(Vector2Int pushDirection, Action callback)
		{
			_pushable.Push(pushDirection, callback, false);
		}
	}
}
