/*
 * Maps the Action, Hit and Death event types to SoundTypes set in the inspector and plays each
 * match through SoundManager.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Sounds
{
    [System.Serializable]
    public class SoundEl
    {
        public EventType eventType;
        public SoundType soundType;
    }
    
    /// <summary>
    /// Because it is declared in this namespace, EventType here means this enum, not
    /// UnityEngine.EventType.
    /// </summary>
    public enum EventType
    {
        Action,
        Hit,
        Death
    }
    
    public class Sounds: MonoBehaviour
    {
        [SerializeField] private SoundEl[] _sounds;
        

        public void PlaySound(EventType eventType)
        {
            foreach (var sound in _sounds)
            {
                if (sound.eventType == eventType)
                {
                    SoundManager.PlaySound(sound.soundType);
                }
            }
        }
    }
}
