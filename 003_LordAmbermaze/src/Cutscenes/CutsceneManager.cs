/*
 * Runs a cutscene as a queue of UnityEvents. Execute blocks the player and base scripts and fires
 * the first event; each later step runs when next_step is called by CutsceneStepFinished or a
 * wait_time timer. An empty queue ends the cutscene: rewards are claimed, blocks lifted and
 * StartCutsceneStepFinished raised.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Cutscenes {
	public class CutsceneManager : MonoBehaviour {
		[SerializeReference]
		GameObject _blockerObj;
		IBlocker _blocker;

		public int start_action;
		[HideInInspector]
		public int step;
		public List<CustomUnityEvent> events;
		[HideInInspector]
		public bool active;
		public BaseReward[] FinishBaseReward;
		public BaseReward[] FinishAfterBaseReward;

		readonly Queue<CustomUnityEvent> _eventList = new Queue<CustomUnityEvent>();

		void Start()
		{
			Init();
			if (start_action > 0)
			{
				// Drops the first start_action events, e.g. start_action 2 with 5 events leaves
				// the last 3.
				events = events.Skip(start_action).ToList();
			}
			EventManager.StartListening(EventList.CutsceneStepFinished, next_step);
		}

		void Init()
		{
			// The blocker is resolved once; without _blockerObj the nearest IBlocker in the
			// parents is used.
			if (_blocker != null)
			{
				return;
			}
			if (this._blockerObj == null)
			{
				_blocker = GetComponentInParent<IBlocker>();
			}
			else
			{
				_blocker = _blockerObj.GetComponent<IBlocker>();
			}
		}
		
		public void wait_time(float time) {
			Utils.Instance.setTimeOut(() => { next_step(); }, time);
		}

		public void wait_time_unscaled(float time) {
			Utils.Instance.setTimeOutUnscaled(() => { next_step(); }, time);
		}

		public void Execute() {
			if (LordAmbermaze.UI.Admin.AdminSettings.ShouldSkipCutscenes())
			{
				return;
			}
			// A running cutscene ignores repeated calls.
			if (active) {
				return;
			}
			step = 0;

			_eventList.Clear();
			active = true;
			foreach (CustomUnityEvent e in events) {
				_eventList.Enqueue(e);
			}

			Init();
			_blocker.Block(Blocks.Cutscene);
			CommonBlocker.Block(CommonBlocks.BasePaused); //Блокируем базовые скрипты
			CommonBlocker.Block(CommonBlocks.Puzzle); //Блокируем базовые скрипты
			next_step();
		}

		public void next_step() {
			// Stray CutsceneStepFinished events are ignored unless this manager is running.
			if (!active) {
				return;
			}
			if (_eventList.Count < 1) {
				// The ending is delayed by 0.1 s, and active stays true until then, so Execute
				// calls are still ignored during that delay.
				Utils.SetTimeOut(() => {
					active = false;
					BaseReward.Claim(FinishBaseReward);
					_blocker.Unblock(Blocks.Cutscene);
					CommonBlocker.Unblock(CommonBlocks.BasePaused); //Разблокируем базовые скрипты

					CommonBlocker.Unblock(CommonBlocks.Puzzle); //Разблокируем базовые скрипты
					// FinishAfterBaseReward is claimed only after the blocks are lifted.
					BaseReward.Claim(FinishAfterBaseReward);
					EventManager.TriggerEvent("StartCutsceneStepFinished");
				}, 0.1f);
				return;
			}
			CustomUnityEvent e = _eventList.Dequeue();
			step += 1;
			// An entry with a null UnityEvent still counts as a step but fires nothing.
			if (e.event_ != null) {
				e.event_.Invoke();
			}
		}
	}
}
