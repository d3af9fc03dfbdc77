/*
 * Gold coin pickup. Start hides the coin if its id was already saved; otherwise it registers the
 * coin with DropsPositioner. Touching the coin claims the serialized Reward, which may be
 * multiplied, then saves the id and deactivates the coin.
 */
using System.Collections;
using LordAmbermaze.Core;
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Interactions;
using static LordAmbermaze.Player.State.GameMaster;

namespace LordAmbermaze.Consumables {
	public class CoinReward : ActiveObject, IBlocked {
		[SerializeField]
		private int amount = 1;
		[SerializeField]
		private bool _inPuzzle;
		[SerializeField]
		public Reward _reward;

		bool IsBlocked() {
			return _inPuzzle;
		}

		public void SetGold(int amount)
		{
			_reward.value = amount;
		}

		public void UnBLock()
		{
			_inPuzzle = false;
		}

		IEnumerator Start() {
			if (used_id()) {
				gameObject.SetActive(false);
				yield break;
			}
			yield return new WaitForSeconds(0.1f);
			ConsumableAppear ca = GetComponentInParent<ConsumableAppear>();
			if (!ca.Show) {
				DropsPositioner.Instance.Add(transform.position, ca.gameObject);
			}
		}
		/// <summary>
		/// Unlike the base handler, this override does not check the PlayerDeath block, so coins
		/// are still collected then.
		/// </summary>
		protected override void OnTriggerEnter2D(Collider2D collider) {
			if (collider.CompareTag("Player")) {
				Activate(collider);
			}
		}

		override protected void Activate(Collider2D collider) {
			// While _inPuzzle is set the coin ignores the player until UnBLock clears it.
			if (IsBlocked()) {
				return;
			}
			if (!collider.CompareTag("Player")) {
				return;
			}
			SoundManager.PlaySound(SoundType.Gold);
			save_id();
			float multiply = PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.GoldMultiplier, true);
			if (multiply > 0f)
			{
				// Only small rewards get the multiplier: a value of 5 is multiplied, and 10 or
				// more is claimed as is.
				if (_reward.value < 10) 
					_reward.AddMultiplier(multiply);
			}
			_reward.Claim();
			Singleton<DropsManager>.Instance.OnDropTake(DropType.gold, transform.position.Normalized());
			gameObject.SetActive(false);
		}
	}
}
