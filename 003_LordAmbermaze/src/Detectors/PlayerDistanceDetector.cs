/*
 * Fires enter and exit callbacks from the straight-line distance between this object and the
 * player's position on the parent battleground. The distance is rechecked after each turn, on each
 * move during a room transition, at each transition start, and once at Start.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Detectors
{
    public class PlayerDistanceDetector : MonoBehaviour, IDetector
    {
        [SerializeField] private float _detectionRange = 1.5f;

        private Action _onEnter;
        private Action _onExit;
        private bool _activated;
        private IBattleGround _battleGround;
        
        /// <summary>
        /// Handlers are added rather than replaced, so each Init call stacks another pair.
        /// </summary>
        public void Init(Action onEnter, Action onExit)
        {
            _onEnter += onEnter;
            _onExit += onExit;
        }

        private void Awake()
        {
            _battleGround = GetComponentInParent<IBattleGround>();
        }

        private void OnEnable()
        {
            EventManager.StartListening(LordAmbermaze.Core.EventList.TurnFinished, Check);
            EventManager.StartListening(LordAmbermaze.Core.EventList.PlayerMovedInTransition, Check);
            EventManager.StartListening(LordAmbermaze.Core.EventList.StartRoomTransition, Check);
        }

        private void Start()
        {
            Check();
        }
        
        private void OnDisable()
        {
            EventManager.StopListening(LordAmbermaze.Core.EventList.TurnFinished, Check);
            EventManager.StopListening(LordAmbermaze.Core.EventList.PlayerMovedInTransition, Check);
            EventManager.StopListening(LordAmbermaze.Core.EventList.StartRoomTransition, Check);
        }
        
        private void Deactivate()
        {
            _activated = false;
            _onExit?.Invoke();
        }

        /// <summary>
        /// With the default range of 1.5, a distance of 1.0 enters, exactly 1.5 changes nothing and
        /// 2.0 exits. Distances of 0.1 or less never enter, and the flag keeps a callback from
        /// repeating until the opposite one fires.
        /// </summary>
        private void Check()
        {
            var dist = Vector2.Distance(_battleGround.PlayerCurPos, transform.position);
            if (!_activated && dist < _detectionRange && dist > 0.1f)
            {
                _activated = true;
                _onEnter?.Invoke();
            } else if (_activated && dist > _detectionRange)
            {
                Deactivate();
            }
        }
    }
}
