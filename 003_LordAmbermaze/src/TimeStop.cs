using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Monsters;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze
{
	/// <summary>
	/// Эффект остановки времени
	/// </summary>
	public class TimeStop : MonoBehaviour
	{
		private bool _tutor;
		private BattleManager _battleManager;
		private int _stopTurns;
		private Animator _charAnimator;
		/// <summary>
		/// Listens from Start, so a turn finishing before Start runs is not counted.
		/// </summary>
		public void Start()
		{
			EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
		}

		/// <summary>
		/// Init must run before the first turn end, since _battleManager is used here.
		/// </summary>
		private void OnTurnFinish() // каждый ход уменьшаем оставшееся количество раундов эффекта
		{
			_stopTurns--;
			// With stopTurns of zero or less, time resumes on the first turn end.
			if (_stopTurns <= 0)
			{
				_battleManager.ResumeTime();
				EventManager.StopListening(EventList.TurnFinished, OnTurnFinish);

				SoundManager.StopLoopSound(SoundType.TimeStop, 0.8f);
				
				if (_tutor)
				{
					// Tutorial mode uses a prefixed event name so separate listeners handle it.
					EventManager.TriggerEvent("tutor" + EventList.TimeStopEnd); // убираем затемнение на сцене боя и снимаем паузу
				}
				else
				{
					EventManager.TriggerEvent(EventList.TimeStopEnd); // убираем затемнение на сцене боя и снимаем паузу
				}
				
				UnfreeazeAnimations();

				// Removes only this component; the listener was unsubscribed above so no further
				// calls arrive.
				Destroy(this); // убиваем этот компонент
			}
		}

		public void Init(int stopTurns, BattleManager battleManager, Animator charAnimator, bool tutor)
		{
			_tutor = tutor;
			_battleManager = battleManager;
			_stopTurns = stopTurns;
			_charAnimator = charAnimator;
			
			// Time is stopped before start events and animation freeze so listeners see the
			// stopped state.
			battleManager.StopTime();
			if (_tutor)
			{
				EventManager.TriggerEvent("tutor" + EventList.TimeStopStart); // делаем фон на сцене боя более тусклым и ставим паузу
			}
			else
			{
				EventManager.TriggerEvent(EventList.TimeStopStart); // делаем фон на сцене боя более тусклым и ставим паузу
			}
			
			FreeazeAnimations();

			SoundManager.PlayLoopSound(SoundType.TimeStop, 1f, 0.8f);
		}

		/// <summary>
		/// Freezes every animator under the battle manager except the caster, so the caster keeps
		/// moving.
		/// </summary>
		private void FreeazeAnimations()
		{
			var animators = _battleManager.GetComponentsInChildren<Animator>();
			foreach (var animator in animators)
			{
				if (animator != _charAnimator)
				{
					animator.speed = 0;
				}
			}
		}

		private void UnfreeazeAnimations()
		{
			// Restores speed to 1, not to any earlier value.
			var animators = _battleManager.GetComponentsInChildren<Animator>();
			foreach (var animator in animators)
			{
				if (animator != _charAnimator)
				{
					animator.speed = 1;
				}
			}
		}
	}
}
