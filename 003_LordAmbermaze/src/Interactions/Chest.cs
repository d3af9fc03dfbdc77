using System.Collections;
using WELSANIA.Core.UUID;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
	/// <summary>
	/// A chest that is opened once. Its id is saved when the lid is up, and then every child
	/// drop reward pays out; a saved chest loads open and pays nothing.
	/// </summary>
	public class Chest : UUID, IInteractable
	{
		[SerializeField] private float _openTime = 0.5f;

		protected Animator _anim;
		protected static readonly int Open = Animator.StringToHash("open");

		private IDropReward[] _dropRewards;
		private bool _opened;
		private bool _available = true;

		public InteractibleType InteractType => InteractibleType.kickable;
		public Vector2 Pos => transform.position;

		/// <summary>
		/// Turning a closed chest unavailable opens it: the drops follow once the lid is up.
		/// </summary>
		public bool Available
		{
			get => _available;
			protected set
			{
				_available = value;
				if (!value && !_opened)
					StartCoroutine(OpenAfterLid());
			}
		}

		protected virtual void Start()
		{
			_anim = GetComponentInChildren<Animator>();
			_dropRewards = GetComponentsInChildren<IDropReward>();
			if (used_id())
			{
				_opened = true;
				Available = false;
				_anim.enabled = false;
				_anim.SetTrigger(Open);
				_anim.enabled = true;
			}
		}

		public virtual void Activate()
		{
			Available = false;
			_anim.SetTrigger(Open);
			SoundManager.PlaySound(SoundType.OpeningChest);
		}

		/// <summary>
		/// Animation event at the end of the open clip; the timer started on opening calls it too,
		/// and only the first call pays.
		/// </summary>
		public void OnOpened()
		{
			if (_opened)
				return;
			_opened = true;
			save_id();
			foreach (IDropReward dropReward in _dropRewards)
			{
				dropReward.CreateReward();
			}
		}

		private IEnumerator OpenAfterLid()
		{
			yield return new WaitForSeconds(_openTime / GameMaster.TimeScale);
			OnOpened();
		}
	}
}
