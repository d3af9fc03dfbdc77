/*
 * Runs one room challenge. After localization is ready it finds the chest and descriptor, then
 * either replays an outcome stored for this object's ID or slides the condition table in and arms
 * every IChallengeCondition component on the object with the two outcome callbacks. Conditions
 * report back through OnRoomCleared or OnProhibitedEvent. Each of these sets _used, calls save_id
 * and tells the chest, so only the first outcome in a visit takes effect. A failure is also
 * claimed as a local reward keyed ID + "fail", and IsFailed tests that key on later visits.
 */
using System.Collections;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using DG.Tweening;
using JetBrains.Annotations;
using LordAmbermaze.Challenges.Conditions;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ScenesManagement;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;

namespace LordAmbermaze.Challenges
{
    public class Challenge : UUID
    {
        [SerializeField] private ChallengeType _challengeType;
        private bool _used;

        [CanBeNull] private IChallengeChest _challengeChest;
        [CanBeNull] private IChallengeDescriptor _challengeDescriptor;
        [SerializeField] private GameObject _descriptorObj;
        [SerializeField] private Transform _table;

        /// <summary>
        /// Horizontal offset for the table's slide: a table at local x 0 is placed at 370 and
        /// tweened back to 0 over 0.5 s.
        /// </summary>
        private float delta_x = 370;

        private void Awake()
        {
            _table.gameObject.SetActive(false);
        }

        private string dynamicPart = "";

        private IEnumerator Start()
        {
            // Waiting here means the descriptor does not look up translated text before
            // localization has loaded.
            yield return LocalizationSettings.InitializationOperation;

            _challengeChest = transform.GetComponentInChildren<IChallengeChest>();
            _challengeDescriptor = _descriptorObj.GetComponent<IChallengeDescriptor>();
            _challengeDescriptor.Init(_challengeType);


            // When used_id() is true, the stored outcome is shown and no conditions are armed, so
            // the challenge cannot be won or lost again.
            if (used_id())
            {
                _table.gameObject.SetActive(true);
                if (IsFailed())
                {
                    _challengeChest.InitFail();
                    _challengeDescriptor.OnFail();

                    _table.localPosition = new Vector3(_table.localPosition.x + delta_x, _table.localPosition.y,
                        _table.localPosition.z);
                    _table.DOLocalMoveX(_table.localPosition.x - delta_x, 0.5f).SetLink(_table.gameObject);
                }
                else
                {
                    _challengeChest.InitSucess();
                    // A passed challenge hides its table outright, while a failed one keeps it on
                    // screen with the struck-through description.
                    _table.gameObject.SetActive(false);
                }

                yield break;
            }

            _table.gameObject.SetActive(true);
            _table.localPosition = new Vector3(_table.localPosition.x + delta_x, _table.localPosition.y,
                _table.localPosition.z);
            _table.DOLocalMoveX(_table.localPosition.x - delta_x, 0.5f).SetLink(_table.gameObject);

            // Every condition component gets the same callbacks, and each decides from the
            // challenge type whether to act on them.
            foreach (var cond in GetComponents<IChallengeCondition>())
            {
                cond.Init(this, _challengeType, OnProhibitedEvent, OnRoomCleared);
            }
        }

        public void UpdateDynamicPart(string dynamicPart)
        {
            _challengeDescriptor.UpdateDynamicPart(dynamicPart);
        }

        private void OnEnable()
        {
            EventManager.StartListening(EventList.StartRoomTransition, OnRoomLeave);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.StartRoomTransition, OnRoomLeave);
        }

        private void OnRoomLeave()
        {
            _table.DOLocalMoveX(_table.localPosition.x + delta_x, 0.5f).SetLink(_table.gameObject);
        }


        public virtual void OnFail()
        {
            new BaseReward(StorageType.Local, ID + "fail").Claim();
        }

        private  bool IsFailed()
        {
            return new BaseCondition(StorageType.Local, ID + "fail", 1).Test();
        }

        public void OnRoomCleared()
        {
            // _used stops a second report within this visit, and used_id() stops one from an
            // earlier visit.
            if (used_id() || _used)
            {
                return;
            }

            _used = true;
            save_id();
            _table.DOLocalMoveX(_table.localPosition.x + delta_x, 0.5f).OnComplete(() => _table.gameObject.SetActive(false))
                .SetLink(_table.gameObject);

            _challengeChest.OnSuccess();
            new Reward(StorageType.Local, CommonCounters.LevelChallengePass).Claim();
        }

        private void OnProhibitedEvent()
        {
            // Conditions are only armed in Start when used_id() is false, so _used is the check
            // that matters here.
            if (_used)
            {
                return;
            }

            _used = true;
            save_id();

            OnFail();
            _challengeChest.OnFail();
            _challengeDescriptor.OnFail();
        }
    }
}
