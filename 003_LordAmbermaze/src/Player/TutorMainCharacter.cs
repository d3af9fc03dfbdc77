/*
 * Tutorial version of the main character. Drowning in water or toxic liquid hides it at once with
 * a splash, and falling hides it when the fall effect finishes. Death through the damage handler
 * hides it unless the object was already disabled.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.ObjectEffects;
using UnityEngine;

namespace LordAmbermaze.Player
{
    public class TutorMainCharacter : MainCharacter
    {
        protected override bool TutorPlayer { get; set; } = true;

        private bool disabled;

        public override void OnEffect(CellEffect effect)
        {
            // Once the character is dead, further cell effects are ignored. Effects other than
            // these three do nothing.
            if (IsDead) return;

            if (effect == CellEffect.Drown)
            {
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.waterSplash, transform.position);
                gameObject.SetActive(false);
                IsDead = true;
            }

            if (effect == CellEffect.toxicDrown)
            {
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.toxicSplash, transform.position);
                gameObject.SetActive(false);
                IsDead = true;
            }

            if (effect == CellEffect.fall)
            {
                // IsDead is set only in the callback, so the character still counts as alive while
                // the fall plays.
                Singleton<ObjectsEffectManager>.Instance.AddEffect(gameObject, ObjectEffectType.fall, () =>
                {
                    IsDead = true;
                    gameObject.SetActive(false);
                });
            }
        }

        private new void OnDisable()
        {
            disabled = true;
        }

        protected override void Death()
        {
            IsDead = true;
            _damageHandler.Death(OnDeath);
        }

        protected override void OnDeath()
        {
            // Skips deactivation if OnDisable has already run.
            if (disabled) return;

            gameObject.SetActive(false);
        }
    }
}
