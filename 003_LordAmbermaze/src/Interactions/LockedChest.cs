/*
 * Chest that opens only when its serialized price can be paid: with enough currency it becomes
 * unavailable, plays the open animation and spends the price; otherwise it plays an error sound
 * and animation and stays available.
 */
using WELSANIA.Core.UUID;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Prices;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
	public class LockedChest : Chest
	{
		[SerializeField] private PriceInventory _priceInventory;

		private ChestKeyAdjuster _descriptionChanger;

		static readonly int Error = Animator.StringToHash("error");

		protected override void Start()
		{
			base.Start();
		}



		public override void Activate()
		{
			if (_priceInventory.Price.EnoughAmount())
			{
				Available = false;
				_anim.SetTrigger(Open);
				_priceInventory.Price.Spend();
				SoundManager.PlaySound(SoundType.OpenCellChestMovement);
			}
			else
			{
				SoundManager.PlaySound(SoundType.NoMoney);
				_anim.SetTrigger(Error);
			}
		}
	}
}
