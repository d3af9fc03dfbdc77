/*
 * Base for animation components: Init caches the Animator on the same object, and Play starts the
 * state named by the subclass's animName, so Init must run before Play.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Animations
{
    public abstract class Animation : MonoBehaviour, IAnimation
    {
        private Animator _animator;
        public virtual AnimTypes AnimType { get; }
        public virtual string animName { get; }

        public void Init()
        {
            _animator = GetComponent<Animator>();
        }
        public void Play()
        {
            _animator.Play(animName);
        }
    }
}
