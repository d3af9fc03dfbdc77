/*
 * Healing pickup. A collider with an IHealAdapter that is damaged gets healed and the kit is
 * destroyed; at full health a FullHp event fires and the kit stays.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using static LordAmbermaze.Player.State.GameMaster;
using UnityEngine;

namespace LordAmbermaze.Consumables {
	public class FirstAidKit : ActiveObject {
		[SerializeField]
		DropType _dropType = DropType.apple;
		[SerializeField]
		private int _healAmount = 1;

		IEnumerator Start() {
			if (used_id()) {
				gameObject.SetActive(false);
				yield break;
			}
			yield return new WaitForSeconds(0.1f);
			ConsumableAppear ca = GetComponentInParent<ConsumableAppear>();
			if (!ca.Show)
			{
				DropsPositioner.Instance.Add(transform.position, ca.gameObject);
			}
		}


		override protected void Activate(Collider2D collider) {
			IHealAdapter player = collider.GetComponent<IHealAdapter>();
			if (player == null) {
				return;
			}
			// Nothing is saved or consumed on this path, so the kit can still be picked up later
			// once the player is hurt.
			if (!player.IsDamaged()) {
				EventManager.TriggerEvent(EventList.FullHp);
				return;
			}
			save_id();
			Singleton<DropsManager>.Instance.OnDropTake(_dropType, transform.position.Normalized());
			int healAmount = _healAmount;
			// The BetterFood effect is only queried after the damage check passes.
			float allHealValue = PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.BetterFood, true);
			if (allHealValue > 0f)
			{
				// The effect value is truncated: a base of 1 with an effect of 1.7 heals 2.
				healAmount += (int)allHealValue;
			}
			player.Heal(healAmount);
			SoundManager.PlaySound(SoundType.HealFirstKit);
			Destroy(gameObject);
		}
	}
}
