/*
 * Pooled effect that plays its "show" animator trigger once and returns itself to the pool when
 * told the effect has finished. Without Init it simply is not freed.
 */
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class OneTimeEffect : MonoBehaviour, IPooledEffect
    {
        private static readonly int Show = Animator.StringToHash("show");

        private Animator _anim;
        private IEffectPool _effectPool;

        public GameObject GetObj => gameObject;

        public void Init(IEffectPool effectPool)
        {
            _effectPool = effectPool;
        }

        void Awake()
        {
            _anim = GetComponentInChildren<Animator>();
            // Falls back to an Animator on this object itself.
            if (_anim == null)
            {
                _anim = GetComponent<Animator>();
            }
        }

        /// <summary>
        /// The material argument is ignored.
        /// </summary>
        public void Execute(Material material = null)
        {
            _anim.SetTrigger(Show);
        }

        public void OnEffectFinish()
        {
            _effectPool?.Free(this);
        }
    }
}
