/*
 * Forwards a monolog TextAsset and its options to the assigned MonologManager; with no text it
 * closes the current monolog instead.
 */
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Cutscenes {
	public class MonologAction : MonoBehaviour {
		public TextAsset monolog;
		public bool cutscene_monolog = true;
		public bool self_deactivate = false;
		public float deactive_time = 2;
		public Vector2 pos;

		public MonologManager monologManager;
		public BaseReward[] BaseReward;

		/// <summary>
		/// Replaces the stored monolog, so later Execute calls show this text too.
		/// </summary>
		public void show_text(TextAsset text) {
			monolog = text;
			Execute();
		}

		public void Execute() {
			if (monolog == null) {
				// The close is deferred by 0.1 s rather than done at once.
				Utils.SetTimeOut(ForcedClose, 0.1f);
				return;
			}
			monologManager.startMonolog(monolog, cutscene_monolog, self_deactivate, deactive_time, BaseReward);
		}

		public void ForcedClose() {
			monologManager.forced_close();
		}

		public void MakeUpdate() {

		}
	}
}
