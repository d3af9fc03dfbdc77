/*
 * Plays this object's particles when a puzzle is solved correctly, or wrongly if fail is set, and
 * exposes the most recently awakened instance as Instance.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Core;

namespace LordAmbermaze
{
    public class PuzzleParticles : MonoBehaviour
    {
        public static PuzzleParticles Instance;
        private ParticleSystem particles;

        public bool fail;

        /// <summary>
        /// The name is recomputed from fail each time, both when subscribing and when
        /// unsubscribing.
        /// </summary>
        private string eventName
        {
            get { return fail ? EventList.PuzzleSolveWrong : EventList.PuzzleSolveRight; }
        }

        private void Awake()
        {
            Instance = this;
            particles = GetComponent<ParticleSystem>();
        }

        private void OnEnable()
        {
            EventManager.StartListening(eventName, Play);
        }
        
        private void OnDisable()
        {
            EventManager.StopListening(eventName, Play);
        }

        public void Play()
        {
            particles.Play();
        }
    }
}
