/*
 * Pooled effect whose sprite can take a temporary material. Init stores the pool and remembers the
 * renderer's starting material. Execute swaps in the given material and triggers the "show"
 * animation. Finishing, whether on its own or forced, restores the material and frees the instance
 * back to the pool.
 */
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class LongEffect : MonoBehaviour, IPooledEffect, IForceFinishEffect
    {
        private static readonly int Show = Animator.StringToHash("show");

        [SerializeField] private SpriteRenderer _renderer;
        
        private Material _initMaterial;
        private Animator _anim;
        private IEffectPool _effectPool;

        public GameObject GetObj => gameObject;
        
        public void Init(IEffectPool effectPool)
        {
            _effectPool = effectPool;
            // Init must run before Execute or OnEffectFinish, since both rely on this saved
            // material and pool.
            _initMaterial = _renderer.material;
        }

        void Awake()
        {
            _anim = GetComponentInChildren<Animator>();
        }

        public void Execute(Material material)
        {
            // A null material puts back the material saved at Init.
            _renderer.material = material ?? _initMaterial;
            
            _anim.SetTrigger(Show);
        }

        public void OnEffectFinish()
        {
            _renderer.material = _initMaterial;
            // Clears a trigger that may not have fired yet, so it cannot replay when the instance
            // is reused.
            _anim.ResetTrigger(Show);
            _effectPool.Free(this);
        }

        public void ForceFinish()
        {
            OnEffectFinish();
        }
    }
}
