/*
 * Plays the attached ParticleSystem when the "FinishLevel" event fires while enabled; Instance
 * holds the last awakened copy so other code can call Play or Stop.
 */
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze
{
	public class FinishParticles : MonoBehaviour
	{
		public static FinishParticles Instance;

		private ParticleSystem particles;

		private void Awake()
		{
			Instance = this;
			particles = GetComponent<ParticleSystem>();
		}

		private void OnEnable()
		{
			EventManager.StartListening("FinishLevel", Play);
		}

		private void OnDisable()
		{
			EventManager.StopListening("FinishLevel", Play);
		}

		public void Play()
		{
			particles.Play();
		}

		public void Stop()
		{
			particles.Stop();
		}
	}
}
