/*
 * Extends ICutsceneMoveable with Init, Stop, MoveTo and MoveAdd. Each move takes an optional
 * finish callback and a speed that defaults to 1.
 */
using System;
using LordAmbermaze.Cutscenes;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IMover : ICutsceneMoveable
	{
		void Init(Transform moveTransform);
		void MoveTo(Vector2 destination, Action onMoveFinish = null, float speed = 1f);
		void MoveAdd(Vector2 pos, Vector2 direction, Action onMoveFinish = null, float speed = 1f);
		void Stop();
	}
}
