/*
 * Extends the base hit reaction for the player. GetHit runs the base reaction and then plays the
 * particle system for whichever health pool was struck; any other HpType plays none. Block flashes
 * the block color, fades back, and plays the shield effect.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;

namespace LordAmbermaze.DamageHandler
{
    public class PlayerDamageHandler : AnimColorDamageHandler, IPlayerDamageHandler
    {
        [SerializeField]
        private ParticleSystem _particle;
        [SerializeField]
        private ParticleSystem _blueParticle;
        [SerializeField]
        private OneTimeEffect _shieldEffect;

        public void GetHit(HpType hpType)
        {
            base.GetHit();
            if (hpType == HpType.main)
            {
                if (_particle != null)
                {
                    _particle.Play();
                }
            }
            else if (hpType == HpType.blue_heart)
            {
                if (_blueParticle != null)
                {
                    _blueParticle.Play();
                }
            }
        }

        public override void Block()
        {
            iTween.ColorTo(_renderer.gameObject, _blockColr, _damageTime);
            // This tween is delayed by _damageTime, so it starts as the first tween ends and
            // returns the renderer to _initColor.
            iTween.ColorTo(_renderer.gameObject, iTween.Hash(
                "color", _initColor,
                "time", _damageTime,
                "delay", _damageTime));
            _shieldEffect.Execute();
        }
    }
}
