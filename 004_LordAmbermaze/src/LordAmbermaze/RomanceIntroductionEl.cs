/*
 * Serializable data for one romance introduction entry. It is not a MonoBehaviour, so its OnEnable
 * and OnDisable run only when called. While subscribed, it listens for the counters event of its
 * counterName and passes itself to the manager stored by Init, so Init has to come first.
 */
using System;
using UnityEngine;
using LordAmbermaze.Core;
using WELSANIA.Core;
using UnityEngine.Events;

namespace LordAmbermaze
{
    [System.Serializable]
    public class RomanceIntroductionEl
    {
        public Sprite sprite;
        public Sprite itemSprite;
        public string personName;
        public int amount;
        public string counterName;
        public Condition[] conditions;

        private RomanceIntroduction _manager;

        public void Init(RomanceIntroduction manager)
        {
            _manager = manager;
        }
        
        public void OnEnable()
        {
            EventManager.StartListening("counters:" + counterName, OnEvent);
        }
        
        public void OnDisable()
        {
            EventManager.StopListening("counters:" + counterName, OnEvent);
        }

        private void OnEvent()
        {
            _manager.OnEvent(this);
        }
    }
}
