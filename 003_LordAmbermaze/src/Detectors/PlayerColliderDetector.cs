/*
 * Reports the player entering and leaving this object's 2D trigger: colliders tagged Player invoke
 * the callbacks given to Init, which replaces any earlier pair, and before Init trigger events do
 * nothing.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Detectors
{
    public class PlayerColliderDetector: MonoBehaviour, IDetector
    {
        public void Init(Action onEnter, Action onExit)
        {
            _onEnter = onEnter;
            _onExit = onExit;
        }
        
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Player"))
            {
                _onEnter?.Invoke();
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.CompareTag("Player"))
            {
                _onExit?.Invoke();
            }
        }

        private Action _onEnter;
        private Action _onExit;
    }
}
