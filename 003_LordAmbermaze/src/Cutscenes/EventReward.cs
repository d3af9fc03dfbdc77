/*
 * Claims a single reward and a list of rewards, optionally raising StopWatchingRomance first.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Cutscenes {
	public class EventReward : MonoBehaviour {
		[SerializeField]
		private Reward _reward;
		[SerializeField]
		private Reward[] _rewards;
		[SerializeField]
		private bool StopWatchingRomance;

		public void Execute() {
			if(StopWatchingRomance)
				EventManager.TriggerEvent("StopWatchingRomance");
			// Both the single reward and the array are claimed when both are set.
			_reward?.Claim();
			if (_rewards != null && _rewards.Length != 0)
			{
				Reward.Claim(_rewards);
			}
		}
	}
}
