/*
 * Counts down turns for the KillWithSteps and ReachChestWithSteps challenges. Each TurnFinished
 * event spends a step, running out fails, and a room clear succeeds. Listeners are attached in
 * OnEnable whatever the type, and only Init for one of these two types supplies the callbacks and
 * the manager. Either outcome unsubscribes and clears the descriptor's second line.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace LordAmbermaze.Challenges.Conditions
{
    public class KillWithStepsCondition : MonoBehaviour, IChallengeCondition
    {
        [SerializeField] private bool SuccedOnRoomCleared = true;
        [SerializeField] private int _maxSteps = 10;

        private Challenge _manager;
        private int _curSteps;
        private UnityAction _failed;
        private UnityAction _succeed;


        public void Init(Challenge manager, ChallengeType challengeType, UnityAction failed, UnityAction succeed)
        {
            switch (challengeType)
            {
                case ChallengeType.KillWithSteps:
                case ChallengeType.ReachChestWithSteps:
                    _curSteps = _maxSteps;
                    _failed = failed;
                    _succeed = succeed;
                    _manager = manager;
                    PrintSteps();
                    break;
            }
        }

        private void OnEnable()
        {
            EventManager.StartListening(EventList.StartRoomTransition, OnDisable);
            EventManager.StartListening(EventList.TurnFinished, OnFinishTurn);
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
            if (SuccedOnRoomCleared)
            {
                EventManager.StartListening(EventList.RoomCleared, OnSucceed);
            }
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.StartRoomTransition, OnDisable);
            EventManager.StopListening(EventList.TurnFinished, OnFinishTurn);
            EventManager.StopListening(EventList.RoomCleared, OnSucceed);
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }

        private async void OnLanguageChanged(Locale locale)
        {
            PrintSteps();
        }

        private void OnChallengeFinish()
        {
            OnDisable();
            if (_manager != null)
            {
                // An empty string makes the descriptor drop the newline and the extra line
                // entirely.
                _manager.UpdateDynamicPart("");
            }
        }

        private void OnSucceed()
        {
            OnChallengeFinish();
            _succeed?.Invoke();
        }

        private void OnFinishTurn()
        {
            _curSteps--;
            // The count is printed before the check, but on failure OnChallengeFinish blanks the
            // line straight after, so the 0 is replaced at once.
            PrintSteps();
            // This fails on reaching 0, not below it: with _maxSteps 10, the tenth TurnFinished
            // event counts down to 0 and fails.
            if (_curSteps < 1)
            {
                OnChallengeFinish();
                _failed?.Invoke();
            }
        }

        private void PrintSteps()
        {
            var moves = KeyMultiLocalization.tr("MovesLeft", "UI");
            if (_manager != null)
            {
                _manager.UpdateDynamicPart($"{moves}: {_curSteps}");
            }
        }
    }
}
