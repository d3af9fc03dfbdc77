/*
 * Plays hit and death reactions on the Animator found under the transform passed to Init, so Init
 * must run before GetHit or Death. Heal, RestoreMana and Block do nothing.
 */
using UnityEngine;
using LordAmbermaze.Core;
using System;
using WELSANIA.Core;
using LordAmbermaze.Animations;

namespace LordAmbermaze.DamageHandler
{
    public class AnimDamageHandler : MonoBehaviour, IDamageHandler
    {
        [SerializeField]
        private float _deathTime = 0.3f;

        private Animator _anim;

        public void Init(Transform moveTransform)
        {
            _anim = moveTransform.GetComponentInChildren<Animator>();
        }

        public virtual void GetHit()
        {
            if (_anim.ContainsParam(AnimName.Damage))
            {
                _anim.SetTrigger(AnimName.Damage);
            }
        }

        public void Heal()
        {}
        public void RestoreMana()
        {}
        public void Death(Action callback)
        {
            if (_anim.ContainsParam(AnimName.Death))
            {
                _anim.SetTrigger(AnimName.Death);

                // The callback is delayed by _deathTime seconds so the death animation plays
                // first. If the Animator has no Death trigger, the callback runs at once.
                Utils.SetTimeOut(() => {
                    callback?.Invoke();
                }, _deathTime);
            }
            else
            {
                callback?.Invoke();
            }
        }

        public void Block()
        {}
    }
}
