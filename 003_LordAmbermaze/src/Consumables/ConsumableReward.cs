/*
 * Generic pickup of a configured DropType: touching it reports the drop, saves the id, claims the
 * reward and hides the object.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using UnityEngine;

namespace LordAmbermaze.Consumables {
	public class ConsumableReward : ActiveObject {
		[SerializeField]
		public DropType _dropType;
		[SerializeField]
		bool _oneTimeReward;
		[SerializeField]
		private Reward reward;

		IEnumerator Start() {
			// A saved id hides the object only when _oneTimeReward is set; otherwise it shows
			// again each time Start runs.
			if (used_id() && _oneTimeReward) {
				gameObject.SetActive(false);
				yield break;
			}
			yield return new WaitForSeconds(0.1f);
			ConsumableAppear ca = GetComponentInParent<ConsumableAppear>();
			if (!ca.Show) {
				// Unlike the other pickups, this registers the parent ConsumableAppear's position,
				// not this object's.
				DropsPositioner.Instance.Add((ca).gameObject.transform.position, ca.gameObject);
			}
		}


		override protected void Activate(Collider2D collider) {
			if (!collider.CompareTag("Player")) {
				return;
			}
			Singleton<DropsManager>.Instance.OnDropTake(_dropType, transform.position.Normalized());
			save_id();
			reward.Claim();
			gameObject.SetActive(false);
		}
	}
}
