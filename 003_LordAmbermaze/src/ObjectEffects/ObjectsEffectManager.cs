/*
 * Dispatches object effects by type. On Awake it collects each IObjectEffect among its children
 * into a dictionary keyed by Type. AddEffect and AddEffectPos pass the target, the callback and an
 * optional position to the matching effect. An unknown type does nothing, so its callback is never
 * invoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.ObjectEffects
{
    public class ObjectsEffectManager : Singleton<ObjectsEffectManager>
    {
        private Dictionary<ObjectEffectType, IObjectEffect> _effectsDict;

        public override void Awake()
        {
            base.Awake();
            var effects = GetComponentsInChildren<IObjectEffect>();
            // ToDictionary throws if two children report the same Type, so each effect type may
            // appear only once under this object.
            _effectsDict = effects.ToDictionary(effect => effect.Type, effect => effect);
        }

        public void AddEffect(GameObject gameObj, ObjectEffectType effectType, Action callback = null)
        {
            if (_effectsDict.TryGetValue(effectType, out var effect))
            {
                effect.Execute(gameObj, callback);
            }
        }

        public void AddEffectPos(GameObject gameObj, ObjectEffectType effectType, Vector2 pos, Action callback = null)
        {
            if (_effectsDict.TryGetValue(effectType, out var effect))
            {
                effect.ExecutePos(gameObj, pos, callback);
            }
        }
    }
}
