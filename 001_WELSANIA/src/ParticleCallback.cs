/*
 * Invokes the inspector event when Unity reports the particle system stopped.
 */
using UnityEngine;
using UnityEngine.Events;

public class ParticleCallback : MonoBehaviour
{
    [SerializeField] UnityEvent event_;
    public void OnParticleSystemStopped()
    {
        event_?.Invoke();
    }
}
