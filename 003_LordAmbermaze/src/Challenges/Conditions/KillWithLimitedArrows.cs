/*
 * Runs the limited-arrows challenge. A budget counts down on each SpendArrow event, a melee attack
 * or damage skill fails at once, and a room clear succeeds. Listeners are attached in OnEnable
 * whatever the type, but Init only sets the callbacks and manager for LimitedArrows, so for other
 * types the events reach null callbacks and print nothing. The first outcome unsubscribes
 * everything, and a room transition does the same.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace LordAmbermaze.Challenges.Conditions
{
    public class KillWithLimitedArrows : MonoBehaviour, IChallengeCondition
    {
        [SerializeField] private bool SuccedOnRoomCleared = true;
        [SerializeField] private int _maxArrows = 10;
        private bool _finished;
        private int _curArrows;

        private UnityAction _failed;
        private UnityAction _succeed;
        private Challenge _manager;

        public void Init(Challenge manager, ChallengeType challengeType, UnityAction failed, UnityAction succeed)
        {
            if (challengeType != ChallengeType.LimitedArrows)
            {
                return;
            }

            // The counter resets to the full budget each time Init runs for this type.
            _curArrows = _maxArrows;
            _failed = failed;
            _succeed = succeed;
            _manager = manager;
            PrintArrows();
        }

        private void OnEnable()
        {
            // OnDisable doubles as the room-transition handler, so leaving the room drops every
            // listener.
            EventManager.StartListening(EventList.StartRoomTransition, OnDisable);
            EventManager.StartListening(EventList.PlayerAttack, Fail);
            EventManager.StartListening(EventList.SpendArrow, OnSpendArrow);
            EventManager.StartListening(EventList.DamageSkillActivation, Fail);
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
            if (SuccedOnRoomCleared)
            {
                EventManager.StartListening(EventList.RoomCleared, OnSucceed);
            }
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.StartRoomTransition, OnDisable);
            EventManager.StopListening(EventList.SpendArrow, OnSpendArrow);
            EventManager.StopListening(EventList.RoomCleared, OnSucceed);
            EventManager.StopListening(EventList.PlayerAttack, Fail);
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
            EventManager.StopListening(EventList.DamageSkillActivation, Fail);
        }

        private async void OnLanguageChanged(Locale locale)
        {
            PrintArrows();
        }

        private void OnChallengeFinish()
        {
            _finished = true;
            OnDisable();
        }

        private void OnSucceed()
        {
            OnChallengeFinish();
            _succeed?.Invoke();
        }

        private void OnSpendArrow()
        {
            _curArrows--;
            // The whole budget may be spent: with _maxArrows 10, arrows one to ten leave 9 down to
            // 0, and only the eleventh, reaching -1, fails.
            if (_curArrows < 0)
            {
                Fail();
            }

            // This still runs after Fail, so the label then shows the negative count.
            PrintArrows();
        }

        private void Fail()
        {
            OnChallengeFinish();
            _failed?.Invoke();
        }

        private void PrintArrows()
        {
            var moves = KeyMultiLocalization.tr("ArrowsLeft", "UI");
            if (_manager != null)
            {
                _manager.UpdateDynamicPart($"{moves}: {_curArrows}");
            }
        }
    }
}
