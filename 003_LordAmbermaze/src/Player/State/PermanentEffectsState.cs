/*
 * Keeps a running total for each permanent effect type. Additions accumulate, types that are
 * missing read as 0, and an effect counts as present only while its total is positive.
 */
using System;
using System.Collections.Generic;
using LordAmbermaze.Core.Enums;

namespace LordAmbermaze.Player.State {
    [Serializable]
    public class PermanentEffectsState {
        public Dictionary<PermanentEffectType, float> _effectsDict = new();

        public void AddEffect(PermanentEffectType effectType, float value) {
            // Example: a stored 0.5 plus a value of 0.25 leaves 0.75. A negative value lowers the
            // total.
            var effect = value;
            if (_effectsDict.TryGetValue(effectType, out var storedEffect)) {
                effect += storedEffect;
            }

            _effectsDict[effectType] = effect;
        }
        
        public float GetEffect(PermanentEffectType effectType) {
            return _effectsDict.TryGetValue(effectType, out var storedEffect) ? storedEffect : 0.0f;
        }
        
        public bool HaveEffect(PermanentEffectType effectType) {
            // A total of 0 or less, for example after negative additions, reports false.
            return GetEffect(effectType) > 0.0f;
        }
    }
}
