/*
 * Keeps the character's active effects grouped by type in the order they were added and reports
 * how strong an effect is. Single-value queries look only at the first effect of a type, while
 * UseSumEffect adds up all of them; spending calls each effect's OnUse. Every add or remove
 * refreshes the sword icon from the AddAttack effects, and disabling the manager broadcasts
 * remove_effects.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Player.ActiveEffects
{
    public class CharEffectsManager : MonoBehaviour
    {
        public GameObject swordIcon;
        private Dictionary<CharEffectType, List<CharActiveEffect>> _effectsDict = new Dictionary<CharEffectType, List<CharActiveEffect>>();

        /// <summary>
        /// Null is ignored, a type's list is created on first use, and duplicates are allowed.
        /// </summary>
        public void AddEffect( CharActiveEffect activeEffect )
        {
            if( activeEffect == null )
            {
                return;
            }
            List<CharActiveEffect> charActiveEffects;
            if( !_effectsDict.TryGetValue( activeEffect.EffectType, out charActiveEffects ))
            {
                charActiveEffects = new List<CharActiveEffect>();
                _effectsDict.Add( activeEffect.EffectType, charActiveEffects );
            }
            charActiveEffects.Add( activeEffect );
            CheckIcon();
        }

        private void CheckIcon()
        {
            // This goes through CheckEffect, which calls UseEffect with spend false, so refreshing
            // the icon does not invoke OnUse on the first AddAttack effect.
            swordIcon.SetActive( CheckEffect( CharEffectType.AddAttack ) > 0.0f );
        }

        private void OnDisable()
        {
            EventManager.TriggerEvent( "remove_effects" );
        }

        public void RemoveEffect( CharActiveEffect activeEffect )
        {
            List<CharActiveEffect> charActiveEffects;
            if( _effectsDict.TryGetValue( activeEffect.EffectType, out charActiveEffects ))
            {
                // Matches by Id, so only the first entry sharing that Id is removed.
                var firstOrDefault = charActiveEffects.FirstOrDefault( effect => effect.Id == activeEffect.Id );
                if( firstOrDefault != null )
                {
                    charActiveEffects.Remove( firstOrDefault );
                }
            }
            CheckIcon();
        }

        public float UseEffect( CharEffectType effectType, bool spend = true )
        {
            List<CharActiveEffect> charActiveEffects;
            if( _effectsDict.TryGetValue( effectType, out charActiveEffects ))
            {
                // Only the first effect counts: with amounts [0, 2] the result is -1, not 2.
                var firstOrDefault = charActiveEffects.FirstOrDefault();
                if( firstOrDefault != null )
                {
                    var amount = firstOrDefault.GetAmount();
                    if( amount > 0.0f )
                    {
                        if( spend )
                        {
                            firstOrDefault.OnUse?.Invoke();
                        }
                        return amount;
                    }
                }
            }

            // -1 means no usable effect, and it is also returned when the type was never added.
            return -1.0f;
        }

        public float CheckEffect( CharEffectType effectType )
        {
            return UseEffect( effectType, false );
        }

        /// <summary>
        /// Calls UseEffect with spend left true, so a positive check also invokes the first
        /// effect's OnUse.
        /// </summary>
        public bool HaveEffect( CharEffectType effectType )
        {
            return UseEffect( effectType ) > 0.0f;
        }

        public float UseSumEffect( CharEffectType effectType )
        {
            List<CharActiveEffect> charActiveEffects;
            if( _effectsDict.TryGetValue( effectType, out charActiveEffects ))
            {
                float summ = 0.0f;
                
                // Iterates over a copy so OnUse callbacks may change the list; the sum uses Amount
                // rather than GetAmount, and an existing but empty list gives 0.
                foreach( CharActiveEffect s in charActiveEffects.ToArray() )
                {
                    summ += s.Amount;
                    s.OnUse?.Invoke();
                }

                return summ;
            }

            return -1.0f;
        }
    }
}
