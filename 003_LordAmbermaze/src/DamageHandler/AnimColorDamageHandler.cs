using System;
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;

namespace LordAmbermaze.DamageHandler
{
    /// <summary>
    /// Plays the damage and death triggers, and tints the sprite for a hit or a block: the colour
    /// is reached over _damageTime and the initial colour returns over the next _damageTime.
    /// </summary>
    public class AnimColorDamageHandler : MonoBehaviour, IDamageHandler
    {
        [SerializeField] protected SpriteRenderer _renderer;
        [SerializeField] protected Color _damageColor = Color.red;
        [SerializeField] protected Color _blockColr = Color.white;
        [SerializeField] protected float _damageTime = 0.1f;
        [SerializeField] private float _deathTime = 0.3f;

        protected Color _initColor;
        private Animator _anim;

        public void Init(Transform moveTransform)
        {
            _anim = moveTransform.GetComponentInChildren<Animator>();
            if (_renderer == null)
                _renderer = moveTransform.GetComponentInChildren<SpriteRenderer>();
            _initColor = _renderer.color;
        }

        public virtual void GetHit()
        {
            if (_anim != null && _anim.ContainsParam(AnimName.Damage))
                _anim.SetTrigger(AnimName.Damage);
            Flash(_damageColor);
        }

        public virtual void Block()
        {
            Flash(_blockColr);
        }

        protected void Flash(Color color)
        {
            iTween.ColorTo(_renderer.gameObject, iTween.Hash("color", color, "time", _damageTime));
            iTween.ColorTo(_renderer.gameObject, iTween.Hash("color", _initColor, "time", _damageTime, "delay", _damageTime));
        }

        public void Heal()
        {
        }

        public void RestoreMana()
        {
        }

        /// <summary>
        /// Without a death trigger the callback runs at once.
        /// </summary>
        public void Death(Action callback)
        {
            if (_anim != null && _anim.ContainsParam(AnimName.Death))
            {
                _anim.SetTrigger(AnimName.Death);
                Utils.SetTimeOut(() => callback?.Invoke(), _deathTime);
                return;
            }
            callback?.Invoke();
        }
    }
}
