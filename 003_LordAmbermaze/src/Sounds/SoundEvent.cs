/*
 * Maps names set in the inspector to SoundTypes, so PlaySound with a name plays the matching sound
 * through SoundManager.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Sounds
{
    [System.Serializable]
    public class SoundEventEl
    {
        public string name;
        public SoundType soundType;
    }
    
    public class SoundEvent: MonoBehaviour
    {
        [SerializeField] private SoundEventEl[] _sounds;
        

        public void PlaySound(string name)
        {
            // Every entry is scanned, so duplicate names play every match and an unknown name
            // plays nothing.
            foreach (var sound in _sounds)
            {
                if (sound.name == name)
                {
                    SoundManager.PlaySound(sound.soundType);
                }
            }
        }
    }
}
