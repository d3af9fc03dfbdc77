/*
 * Treats each hit as a toggle: GetHit flips the active flag and writes it to the "active" bool of
 * the Animator found by Init, which must run first. Death, Heal, RestoreMana and Block do nothing.
 */
using UnityEngine;
using LordAmbermaze.Core;
using System;
using WELSANIA.Core;

namespace LordAmbermaze.DamageHandler
{
    public class AnimStateDamageHandler : MonoBehaviour, IDamageHandler
    {
        private Animator _anim;
        public bool active { get; set; } = false;

        public void Init(Transform moveTransform)
        {
            _anim = moveTransform.GetComponentInChildren<Animator>();
        }

        public virtual void GetHit()
        {
            active = !active;           
            _anim.SetBool("active", active);
        }

        public void Heal()
        {}
        public void RestoreMana()
        {}
        public void Death(Action callback)
        {}

        public void Block()
        {}
    }
}
