/*
 * Central singleton that maps each EffectType to its serialized pool. Callers ask it for an effect
 * at a world position. It takes an instance from the matching pool, places, rotates and parents
 * it, starts it with an optional material, and records it in the pool under a grid key measured
 * from the battle ground's transform. An unknown type yields null and nothing is spawned.
 */
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class EffectsManager : Singleton<EffectsManager>
    {
        [SerializeField]
        private EffectPool[] _effects;
        
        private Dictionary<Vector2Int, IPooledEffect> _effectDict = new Dictionary<Vector2Int, IPooledEffect>();
        /// <summary>
        /// Built in Awake from _effects, keyed by each pool's Type.
        /// </summary>
        private Dictionary<EffectType, EffectPool> _effectsPools;

        public override void Awake()
        {
            base.Awake();
            _effectsPools = new Dictionary<EffectType, EffectPool>();
            // Dictionary.Add throws if two serialized pools share a type.
            foreach (var effect in _effects)
            {
                _effectsPools.Add(effect.Type, effect);
            }
            // Pools are initialised only after the lookup is fully built, each receiving this
            // manager.
            foreach (var effectPool in _effects)
            {
                effectPool.Init(this);
            }
        }
        
        /// <summary>
        /// Returns null when no pool is registered for effectType. Callers must handle that.
        /// </summary>
        public IPooledEffect CreateEffect(EffectType effectType, Vector2 pos, Material material = null, Vector3? rotation = null, Transform parentTransform = null)
        {
            IPooledEffect effect = null;
            if (rotation == null)
            {
                rotation = Vector3.zero;
            }
            
            // Needs GameMaster.BattleGround to be set, even when the type has no pool.
            var brickWallRef = GameMaster.BattleGround.BattleTransform.position;
            if (_effectsPools.TryGetValue(effectType, out var effectPool))
            {
                // The grid key is relative to the battle transform, e.g. pos (5,3) with origin
                // (2,1) gives offset (3,2).
                var posVector = (pos - (Vector2)brickWallRef).ToVector2Int();
                effect = effectPool.GetEffect();
                var effectGameObject = effect.GetObj;
                effectGameObject.transform.position = pos;
                effectGameObject.transform.rotation = Quaternion.Euler(rotation.Value);
                // A null parent detaches the effect to the scene root.
                effectGameObject.transform.SetParent(parentTransform);
                effect.Execute(material);
                effectPool.RecordEffect(posVector, effect);
            }

            return effect;
        }
    }
}
