/*
 * Effect that spawns and plays a fresh copy of its serialized particle system at its own position.
 * It keeps no pool reference.
 */
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class SimpleDestructionEffect : MonoBehaviour, IPooledEffect
    {
        [SerializeField]
        private ParticleSystem particleSystem;
        
        public GameObject GetObj => gameObject;
        public void Init(IEffectPool effectPool)
        {
        }

        public void Execute(Material material)
        {
            Instantiate(particleSystem, transform.position, Quaternion.identity).Play();
        }
    }
}
