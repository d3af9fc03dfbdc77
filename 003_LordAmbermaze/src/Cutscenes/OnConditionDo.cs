/*
 * Fires its UnityEvent when Condition.Test passes, either directly or by queueing it with
 * StartCutscenesManager as a cutscene-priority event.
 */
using LordAmbermaze.Core;
using LordAmbermaze.UI.Tutor;
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core;

namespace LordAmbermaze.Cutscenes {
	public class OnConditionDo : MonoBehaviour {
		public UnityEvent event_;
		public Condition[] Conditions;

		public bool notACutscene;
		public bool onStart = true;
		public bool showInOtherSceneProcess = true;

		void Start()
		{
			// Fix cutscene in town, when play moving to setting
			if (!showInOtherSceneProcess && CommonBlocker.IsBlocked(CommonBlocks.Interface))
			{
				return;
			}
			// With onStart off, nothing happens until check or wait_and_check is called.
			if (onStart) {
				check();
			}
		}

		public void check() {
			if (Condition.Test(Conditions)) {
				// notACutscene bypasses the StartCutscenesManager queue and invokes at once.
				if (notACutscene) {
					CallEvent();
					return;
				}
                SingletonOne<StartCutscenesManager>.Instance.RegisterEvent(CallEvent,
                    StartCutscenesManager.EventPriority.Cutscene, null);
            }
		}
		
		public void CallEvent()
		{
			event_?.Invoke();
		}
		
		/// <summary>
		/// Re-tests after the delay, so the result depends on the state at that moment.
		/// </summary>
		public void wait_and_check(float time) {
			Singleton<Utils>.Instance.setTimeOut(() => { check(); }, time);
		}
	}
}
