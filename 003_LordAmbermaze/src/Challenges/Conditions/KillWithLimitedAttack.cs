/*
 * Runs the limited-attacks challenge. Each PlayerAttack spends one of _maxAttacks, shooting an
 * arrow or activating a skill fails immediately, and clearing the room succeeds. Subscriptions are
 * made in OnEnable independently of Init. Init only stores the callbacks, manager and count when
 * the type is LimitedAttacks; otherwise the handlers run with null callbacks and no label to
 * update. OnChallengeFinish unsubscribes on the first result, so this component reports at most
 * one outcome.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace LordAmbermaze.Challenges.Conditions
{
    public class KillWithLimitedAttack : MonoBehaviour, IChallengeCondition
    {
        [SerializeField] private bool SuccedOnRoomCleared = true;
        [SerializeField] private int _maxAttacks = 10;
        private bool _finished;
        private int _curAttack;

        private UnityAction _failed;
        private UnityAction _succeed;
        private Challenge _manager;

        public void Init(Challenge manager, ChallengeType challengeType, UnityAction failed, UnityAction succeed)
        {
            if (challengeType != ChallengeType.LimitedAttacks)
            {
                return;
            }

            _curAttack = _maxAttacks;
            _failed = failed;
            _succeed = succeed;
            _manager = manager;
            PrintAttacks();
        }

        private void OnEnable()
        {
            // Leaving the room calls OnDisable directly, removing all listeners before the next
            // room.
            EventManager.StartListening(EventList.StartRoomTransition, OnDisable);
            EventManager.StartListening(EventList.PlayerAttack, OnSpendAttack);
            EventManager.StartListening(EventList.SpendArrow, Fail);
            // This listens to SkillActivation, whereas the arrows condition listens to
            // DamageSkillActivation.
            EventManager.StartListening(EventList.SkillActivation, Fail);
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
            if (SuccedOnRoomCleared)
            {
                EventManager.StartListening(EventList.RoomCleared, OnSucceed);
            }
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.StartRoomTransition, OnDisable);
            EventManager.StopListening(EventList.SpendArrow, Fail);
            EventManager.StopListening(EventList.RoomCleared, OnSucceed);
            EventManager.StopListening(EventList.PlayerAttack, OnSpendAttack);
            EventManager.StopListening(EventList.SkillActivation, Fail);
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }

        private async void OnLanguageChanged(Locale locale)
        {
            PrintAttacks();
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

        private void OnSpendAttack()
        {
            _curAttack--;
            // Example with _maxAttacks 10: attacks one to ten count down to 0, and the eleventh,
            // giving -1, fails the challenge.
            if (_curAttack < 0)
            {
                Fail();
            }

            // This is called even after a failure, so the shown count can be -1.
            PrintAttacks();
        }

        private void Fail()
        {
            OnChallengeFinish();
            _failed?.Invoke();
        }

        private void PrintAttacks()
        {
            var moves = KeyMultiLocalization.tr("AttacksLeft", "UI");
            if (_manager != null)
            {
                _manager.UpdateDynamicPart($"{moves}: {_curAttack}");
            }
        }
    }
}
