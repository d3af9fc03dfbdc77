/*
 * Kickable bush with four charges; each kick spends one, plays a damage animation and asks the
 * child ManaBushDrop for a reward given the remaining count, and Available turns false at zero.
 */
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
	public class ManaBush : MonoBehaviour, IInteractable
	{
		private int maxCharges = 4;
		
		protected Animator _anim;

		private ManaBushDrop _dropReward;

		private int currentCharges;

		public InteractibleType InteractType => InteractibleType.kickable;

		protected static readonly int Damage = Animator.StringToHash("damage");

		public Vector2 Pos => transform.position;

		public bool Available => currentCharges > 0;

		private void Awake()
		{
			// Set in Awake so the count is ready when Start passes it to the drop's Init.
			currentCharges = maxCharges;
		}

		private void Start()
		{
			_anim = GetComponentInChildren<Animator>();
			
			_dropReward = GetComponentInChildren<ManaBushDrop>();
			
			_dropReward.Init( currentCharges );

			_anim.enabled = false;
			_anim.enabled = true;
		}

		public virtual void Activate()
		{
			// Decremented before OnActivate, so the first kick passes 3 and the fourth passes 0 to
			// CreateReward.
			currentCharges--;
			OnActivate();
			SoundManager.PlaySound(SoundType.CactusCut);
		}

		void OnActivate()
		{
			_anim.SetTrigger(Damage);
			
			_dropReward.CreateReward( currentCharges );
		}

		
	}
}
