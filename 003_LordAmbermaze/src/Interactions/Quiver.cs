/*
 * Pokeable, always-available object that refills the player's arrows through PlayerState and plays
 * its animation on each use.
 */
using LordAmbermaze.Player;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
	public class Quiver : MonoBehaviour, IInteractable
	{
		protected Animator _anim;

		public InteractibleType InteractType => InteractibleType.poke;

		public Vector2 Pos => transform.position;

		public bool Available => true;

		void Awake()
		{
			_anim = GetComponentInChildren<Animator>();
		}

		public virtual void Activate()
		{
			PlayerState.RestoreArrows();
			_anim.SetTrigger("play");
		}
	}
}
