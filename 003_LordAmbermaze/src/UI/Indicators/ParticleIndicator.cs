/*
 * Plays a particle system each time the event named in the inspector fires; it subscribes once in
 * Start.
 */
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.UI.Indicators
{
    public class ParticleIndicator : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _particleSystem;
        [SerializeField] private string _eventName;
        public void Show()
        {
            _particleSystem.Play();
        }
        void Start()
        {
            EventManager.StartListening(_eventName, Show);
        }
    }
}
