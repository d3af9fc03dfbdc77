/*
 * Handles the challenge types that fail on a single event and succeed on a room clear or the
 * WinChallenge event. Init subscribes the challenge's callbacks directly to the EventManager.
 * UnSubscribe removes them either when a room transition starts or when the component is disabled.
 */
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Challenges.Conditions
{
    public class ChallengeEventCondition : MonoBehaviour, IChallengeCondition
    {
        /// <summary>
        /// When false, only WinChallenge, raised by WinChallengeTile, counts as success.
        /// </summary>
        [SerializeField] private bool SuccedOnRoomCleared=true;

        private readonly HashSet<ChallengeType> _supportedConditions = new HashSet<ChallengeType>
        {
            ChallengeType.NoAttack,
            ChallengeType.NoTakeDamage,
            ChallengeType.KillWithSteps,
            ChallengeType.ReachChestWithSteps,
        };

        private readonly Dictionary<ChallengeType, string[]> _conditions = new Dictionary<ChallengeType, string[]>
        {
            [ChallengeType.NoAttack] = new[] {EventList.PlayerAttack},
            [ChallengeType.NoTakeDamage] = new[] {EventList.PlayerDamaged},
            [ChallengeType.LimitedArrows] = new[] {EventList.SpendArrow}
        };

        private UnityAction failed;
        private UnityAction succeed;
        private ChallengeType challengeType;

        private Challenge _manager;

        public void Init(Challenge manager, ChallengeType challengeType, UnityAction failed, UnityAction succeed)
        {
            // These are stored before the type check so UnSubscribe has the same delegates to
            // remove.
            this.failed = failed;
            this.succeed = succeed;
            this.challengeType = challengeType;
            // LimitedArrows and LimitedAttacks are not in the set, so Init subscribes nothing for
            // them.
            if (!_supportedConditions.Contains(challengeType))
            {
                return;
            }

            // KillWithSteps and ReachChestWithSteps have no entry here, so for them this component
            // only wires success, and failing is left to the steps condition.
            if (_conditions.TryGetValue(challengeType, out var vals))
            {
                foreach (var e in vals)
                {
                    EventManager.StartListening(e, failed);
                }
            }

            if (SuccedOnRoomCleared)
            {
                EventManager.StartListening(EventList.RoomCleared, succeed);
            }

            EventManager.StartListening(EventList.WinChallenge, succeed);
            EventManager.StartListening(EventList.StartRoomTransition, UnSubscribe);
        }

        private void OnDisable()
        {
            UnSubscribe();
        }

        private void UnSubscribe()
        {
            EventManager.StopListening(EventList.StartRoomTransition, UnSubscribe);
            EventManager.StopListening(EventList.RoomCleared, succeed);
            EventManager.StopListening(EventList.WinChallenge, succeed);
            
            if (!_supportedConditions.Contains(challengeType))
            {
                return;
            }

            if (_conditions.TryGetValue(challengeType, out var vals))
            {
                foreach (var e in vals)
                {
                    EventManager.StopListening(e, failed);
                }
            }
        }
    }
}
