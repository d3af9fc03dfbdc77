/*
 * Runs a merchant's pick-a-bag game. At Start a random bag index is chosen: that bag's reward gets
 * the none chest type and the rest get simple, and each bag's reward event is rewired to call
 * OnChoice with its index. On a match, OnChoice drops challenge-cost money at the chosen bag;
 * otherwise it runs the monolog action. Either way it then empties all rewards, saves every UUID
 * below it so Start hides the game next time, and sends the bags and merchant away on timers.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Battle;
using LordAmbermaze.Consumables;
using LordAmbermaze.Core;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.Damage;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player.State;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Battle {
	public class GuessWhichOne : UUID {
		public GameObject merchant;
		public Transform[] bags;
		public Animator[] anims;
		public MonologAction action;
		private int choiceId = -1;
		// Start is called before the first frame update
		void Start() {

			if (used_id()) {
				gameObject.SetActive(false);
				return;
			}

			choiceId = UnityEngine.Random.Range(0, bags.Length);
			OnConditionDo viewConditionalGameobject = GetComponent<OnConditionDo>();
			if (viewConditionalGameobject != null) {
				viewConditionalGameobject.check();
			}
			for (int i = 0; i < bags.Length; i++) {
				CoinRewardGuess reward = bags[i].GetComponentInChildren<CoinRewardGuess>(true);
				if (i != choiceId) {
					reward.SetType(LordAmbermaze.DropRewards.ChestType.simple);
				}
				else {
					reward.SetType(LordAmbermaze.DropRewards.ChestType.none);
				}
				reward._reward.m_MyEvent = new UnityEngine.Events.UnityEvent();
				// Copies the index for each iteration; capturing i directly would give every
				// listener the loop's final value.
				int localId = i;
				reward._reward.m_MyEvent.AddListener(() => OnChoice(localId));

			}
		}

		public void OnChoice(int id) {
			if (id == choiceId) {
				SoundManager.PlaySound(SoundType.chest);
				int cost = LordAmbermaze.CostCalculator.GetCost(ChestType.challenge);
				Singleton<DropsManager>.Instance.CreateDropsMoney(cost, bags[choiceId].transform.position);

			}
			else {
				action.Execute();
			}

			foreach (Animator anim in anims) {
				anim.SetTrigger("hide");
			}
			foreach (Transform bag in bags) {
				bag.GetComponentInChildren<CoinRewardGuess>(true)._reward = new Core.Reward(WELSANIA.Core.StorageType.LocalOnly, "", 0);
			}

			foreach (UUID el in GetComponentsInChildren<UUID>(true)) {
				el.save_id();
			}
			// The bags vanish after 1 second, and the merchant teleports at that point and is
			// disabled 2.3 seconds later.
			WELSANIA.Core.Utils.SetTimeOut(() => {
				foreach (Transform bag in bags) {
					bag.gameObject.SetActive(false);
				}
				merchant.GetComponent<Interactions.TeleportDepature>().TeleportDepature2();
				WELSANIA.Core.Utils.SetTimeOut(() => {
					merchant.SetActive(false);
				}, 2.3f);
			}, 1f);

			save_id();
			WELSANIA.Core.EventManager.TriggerEvent(Core.EventList.UpdateMapMarks);
		}

	}
}
