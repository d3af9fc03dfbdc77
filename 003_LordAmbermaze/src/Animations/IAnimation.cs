/*
 * Declares one animation, keyed by an AnimTypes value, with Init and Play.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Animations
{
	public interface IAnimation
	{
		AnimTypes AnimType { get; }
		void Play();
		void Init();
	}
}
