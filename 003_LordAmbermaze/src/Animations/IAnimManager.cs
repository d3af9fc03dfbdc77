/*
 * Declares an animation controller. It takes direction and rotation input, sets Animator
 * parameters by AnimParam as a bool or a float, plays an AnimTypes clip with an optional callback
 * that defaults to null, and reports the last directions.
 */
using System;
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Animations
{
	/// <summary>
	/// The base is the ITurnable from Projectiles, not the internal ITurnable declared in
	/// BattleColliders.
	/// </summary>
	public interface IAnimManager : LordAmbermaze.Projectiles.ITurnable
	{
		void SetDirection(Vector2 direction);
		void SetParameter(AnimParam animParam, bool active);
		void SetParameter(AnimParam animParam, float value);
		void Play(AnimTypes animType, Action animAction = null);
		void Rotate(Vector2 direction);
		void Flip();
		Vector2 LastRotateDirection { get; }
		/// <summary>
		/// This is a Vector2Int, while LastRotateDirection above is a Vector2.
		/// </summary>
		Vector2Int GetLastDirection { get; }
		Animator Animator { get; }
	}
}
