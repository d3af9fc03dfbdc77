using System;
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Effects
{
    /// <summary>
    /// Per-type stack of finished effects; a new one is instantiated only when the stack is empty.
    /// Effects in use are recorded by the battle cell they were created on.
    /// </summary>
    [Serializable]
    public class EffectPool : IEffectPool
    {
        public EffectType Type;
        public GameObject Obj;

        private Stack<IPooledEffect> _availableEffects = new Stack<IPooledEffect>();
        private Dictionary<Vector2Int, IPooledEffect> _activeEffects = new Dictionary<Vector2Int, IPooledEffect>();
        private EffectsManager _effectsManager;

        public void Init(EffectsManager effectsManager)
        {
            _effectsManager = effectsManager;
        }

        public IPooledEffect GetEffect()
        {
            if (_availableEffects.Count > 0)
            {
                IPooledEffect effect = _availableEffects.Pop();
                effect.GetObj.SetActive(true);
                return effect;
            }

            IPooledEffect pooledEffect = GameObject.Instantiate(Obj, Vector3.zero, Quaternion.identity, _effectsManager.transform).GetComponent<IPooledEffect>();
            pooledEffect.Init(this);
            return pooledEffect;
        }

        public void RecordEffect(Vector2Int cell, IPooledEffect effect)
        {
            _activeEffects[cell] = effect;
        }

        /// <summary>
        /// An effect already back in the pool is not pushed twice.
        /// </summary>
        public void Free(IPooledEffect pooledEffect)
        {
            if (_availableEffects.Contains(pooledEffect))
                return;

            foreach (var cell in _activeEffects.Where(pair => pair.Value == pooledEffect).Select(pair => pair.Key).ToList())
                _activeEffects.Remove(cell);

            pooledEffect.GetObj.SetActive(false);
            pooledEffect.GetObj.transform.rotation = Quaternion.Euler(0, 0, 0);
            pooledEffect.GetObj.transform.SetParent(_effectsManager.transform);
            _availableEffects.Push(pooledEffect);
        }
    }
}
