/*
 * Groups active effects by type and answers queries with a float, returning -1 when no usable
 * effect is found. Single queries look only at the first effect of a type, while UseSumEffect
 * spends all of them; spending means invoking the effect's OnUse.
 */
using System.Collections.Generic;
using LordAmbermaze.Core;
using System.Linq;
using LordAmbermaze.Player.Armors.ArmorList;

namespace LordAmbermaze.Player.ActiveEffects
{
    public class ActiveEffectsManager
    {
        /// <summary>
        /// Lists keep insertion order, so the earliest added effect of a type is the one UseEffect
        /// reads.
        /// </summary>
        private Dictionary<ActiveEffectType, List<ActiveEffect>> _effectsDict =
            new Dictionary<ActiveEffectType, List<ActiveEffect>>();


        public void AddEffect(ActiveEffect activeEffect)
        {
            if (activeEffect == null) return;

            if (!_effectsDict.TryGetValue(activeEffect.EffectType, out var list))
            {
                list = new List<ActiveEffect>();
                _effectsDict.Add(activeEffect.EffectType, list);
            }

            list.Add(activeEffect);
        }

        public void RemoveEffect(ActiveEffect activeEffect)
        {
            if (_effectsDict.TryGetValue(activeEffect.EffectType, out var list))
            {
                var effect = list.FirstOrDefault((effect) => effect.Id == activeEffect.Id);
                if (effect != null)
                {
                    list.Remove(effect);
                }
            }
        }

        /// <summary>
        /// Returns -1 for an unknown type, an empty list, or a first effect whose GetAmount is zero
        /// or below, such as a spent per-room effect. Example: a per-room effect of 2 returns 2
        /// and, with spend set, runs OnUse, so the next call returns -1 until OnRoomChange.
        /// </summary>
        public float UseEffect(ActiveEffectType effectType, bool spend = true)
        {
            if (_effectsDict.TryGetValue(effectType, out var list))
            {
                var effect = list.FirstOrDefault();
                if (effect == null)
                    return -1;

                var result = effect.GetAmount();
                if (result > 0)
                {
                    if (spend)
                        effect.OnUse?.Invoke();
                    return result;
                }
            }

            return -1;
        }

        public float CheckEffect(ActiveEffectType effectType)
        {
            return UseEffect(effectType, false);
        }

        public void OnRoomChange()
        {
            foreach (var item in _effectsDict.Values)
            {
                foreach (var effect in item)
                {
                    if (effect is ActiveEffectPerRoom skill)
                        skill.RefreshSkill();
                }
            }
        }

        /// <summary>
        /// Calls UseEffect with its default spend of true, so a positive check also runs OnUse;
        /// CheckEffect is the non-spending query.
        /// </summary>
        public bool HaveEffect(ActiveEffectType effectType)
        {
            return UseEffect(effectType) > 0;
        }

        public float UseSumEffect(ActiveEffectType effectType)
        {
            if (_effectsDict.TryGetValue(effectType, out var list))
            {
                var result = 0f;
                // Iterates a copy so OnUse handlers can change the list; it sums Amount, not
                // GetAmount, so spent per-room effects still count. Amounts 1 and 2.5 give 3.5,
                // and an empty list gives 0.
                foreach (var effect in list.ToArray())
                {
                    result += effect.Amount;
                    effect.OnUse?.Invoke();
                }

                return result;
            }

            return -1;
        }
    }
}
