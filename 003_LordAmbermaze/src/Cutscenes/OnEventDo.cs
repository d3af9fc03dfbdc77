/*
 * Listens for the named event from Start and invokes event_ whenever the event arrives and
 * Condition.Test passes.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Cutscenes {
	public class OnEventDo : MonoBehaviour {
		[SerializeField]
		string _eventName;
		public UnityEvent event_;
		public Condition[] Conditions;

		void Start() {
			EventManager.StartListening(_eventName, check);
		}

		public void check() {
			if (Condition.Test(Conditions)) {
				if (event_ != null) {
					event_.Invoke();
				}
			}
		}
	}
}
