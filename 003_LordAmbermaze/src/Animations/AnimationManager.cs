using System;
using System.Collections;
using System.Collections.Generic;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Animations
{
    /// <summary>
    /// Drives a character's Animator. Play starts an animation through its IAnimation child, or
    /// else the trigger named after the type. The action given to Play runs at the animation's
    /// action moment: when the clip calls OnAnimationAction, or _actionTime seconds after Play if
    /// no clip event comes first.
    /// </summary>
    public class AnimationManager : MonoBehaviour, IAnimManager
    {
        [SerializeField] private SpriteRenderer _renderer;
        [SerializeField] private float _actionTime = 0.3f;

        private Animator _animator;
        private Dictionary<AnimTypes, IAnimation> _animations = new Dictionary<AnimTypes, IAnimation>();
        private List<Action> _pendingActions = new List<Action>();
        private Vector2 _lastDirection = Vector2.right;

        public Animator Animator => _animator;
        public Vector2 LastRotateDirection { get; private set; } = Vector2.right;
        /// <summary>
        /// The unit direction last turned to, right before any turn.
        /// </summary>
        public Vector2Int GetLastDirection => new Vector2Int(Math.Sign(_lastDirection.x), Math.Sign(_lastDirection.y));

        private void Awake()
        {
            _animator = GetComponent<Animator>() ?? GetComponentInChildren<Animator>();
            if (_renderer == null)
                _renderer = GetComponentInChildren<SpriteRenderer>();
            foreach (var animation in GetComponentsInChildren<IAnimation>())
            {
                animation.Init();
                if (!_animations.ContainsKey(animation.AnimType))
                    _animations.Add(animation.AnimType, animation);
            }
        }

        public void Play(AnimTypes animType, Action animAction = null)
        {
            if (_animations.TryGetValue(animType, out var animation))
                animation.Play();
            else if (_animator != null)
                _animator.SetTrigger(animType.ToString());

            if (animAction == null)
                return;
            _pendingActions.Add(animAction);
            if (isActiveAndEnabled)
                StartCoroutine(RunActionLater(animAction));
            else
                RunAction(animAction);
        }

        /// <summary>
        /// Animation event at the action moment of a clip: runs the actions of the animations
        /// playing.
        /// </summary>
        public void OnAnimationAction()
        {
            foreach (var action in _pendingActions.ToArray())
                RunAction(action);
        }

        private IEnumerator RunActionLater(Action action)
        {
            yield return new WaitForSeconds(_actionTime);
            RunAction(action);
        }

        /// <summary>
        /// Each action runs once, whichever of the clip event and the timer comes first.
        /// </summary>
        private void RunAction(Action action)
        {
            if (_pendingActions.Remove(action))
                action();
        }

        private void OnDisable()
        {
            _pendingActions.Clear();
        }

        public void SetParameter(AnimParam animParam, bool active)
        {
            _animator?.SetBool(animParam.ToString(), active);
        }

        public void SetParameter(AnimParam animParam, float value)
        {
            _animator?.SetFloat(animParam.ToString(), value);
        }

        /// <summary>
        /// Sets the x and y of the Animator's direction blend.
        /// </summary>
        public void SetDirection(Vector2 direction)
        {
            if (direction != Vector2.zero)
                _lastDirection = direction;
            SetParameter(AnimParam.x, direction.x);
            SetParameter(AnimParam.y, direction.y);
        }

        /// <summary>
        /// Faces the sprite left or right; a vertical direction keeps the side but is remembered.
        /// </summary>
        public void Turn(Vector2 direction)
        {
            if (direction == Vector2.zero)
                return;
            _lastDirection = direction;
            if (_renderer != null && direction.x != 0)
                _renderer.flipX = direction.x < 0;
        }

        /// <summary>
        /// Turns the whole graphic so that its right side points along direction.
        /// </summary>
        public void Rotate(Vector2 direction)
        {
            if (direction == Vector2.zero)
                return;
            LastRotateDirection = direction;
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        }

        public void Flip()
        {
            if (_renderer != null)
                _renderer.flipX = !_renderer.flipX;
        }
    }
}
