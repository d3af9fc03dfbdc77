/*
 * Fires the Animator's show trigger whenever the PhenixEffect event is raised while this object is
 * enabled.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine.Events;

namespace LordAmbermaze
{
    public class PhenixEffectUi : MonoBehaviour
    {
        private Animator _anim; 
        /// <summary>
        /// Stays false until the first Start. On the first enable, OnEnable therefore leaves
        /// subscribing to Start, so the handler is added only once.
        /// </summary>
        private bool _started;
        void Awake()
        {
            _anim = GetComponent<Animator>();
        }

        void Start()
        {
            // Subscribes in Start and again on each later enable; unsubscribes in OnDisable.
            EventManager.StartListening(EventList.PhenixEffect, OnEffect);
            _started = true;
        }

        private void OnEnable()
        {
            if (_started)
                EventManager.StartListening(EventList.PhenixEffect, OnEffect);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.PhenixEffect, OnEffect);
        }

        void OnEffect()
        {
            _anim.SetTrigger("show");
        }
    }
}
