/*
 * Plays the SoundType chosen in the inspector through SoundManager each time Play is called.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Sounds
{
    public class Sound: MonoBehaviour, ISound
    {
        [SerializeField] private SoundType soundType;

        public void Play()
        {
            SoundManager.PlaySound(soundType);
        }
    }
}
