/*
 * Pooled effect that plays a child particle system and frees itself to the pool half a second
 * later. OnEffectFinish frees it at once.
 */
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class OneTimeParticleEffect : MonoBehaviour, IPooledEffect
    {
        private ParticleSystem _particleSystem;
        private IEffectPool _effectPool;

        public GameObject GetObj => gameObject;

        public void Init(IEffectPool effectPool)
        {
            _effectPool = effectPool;
        }

        void Awake()
        {
            _particleSystem = GetComponentInChildren<ParticleSystem>();
        }

        public void Execute(Material material)
        {
            _particleSystem.Play();
            // Init must have set the pool before this delayed callback runs.
            Utils.SetTimeOut(()=> { _effectPool.Free(this); }, .5f);
        }

        public void OnEffectFinish()
        {
            _effectPool.Free(this);
        }
    }
}
