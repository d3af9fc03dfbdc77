/*
 * Runs a callback stored by SetCallback when the death event fires. Nothing happens if no callback
 * was set.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    public class DeathEvent : MonoBehaviour, IHaveOnDeathDamageEvent
    {
        private Action _callback;
        
        public void SetCallback(Action callback)
        {
            _callback = callback;
        }
        
        public void OnDeathEvent()
        {
            _callback?.Invoke();
        }

        public void Init(Transform moveTransform)
        {
        }
    }
}
