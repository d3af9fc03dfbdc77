/*
 * A pressure button that, on the turn it becomes pressed, calls Trigger on every
 * IExplosionTrigerable found under its parent. Player- and Enemy-tagged colliders are counted as
 * they enter and leave. The visible state and the triggers change only in Check, which runs on
 * each TurnFinished while the component is enabled and also right after a leave unless the parent
 * IBlocker reports Blocks.HighLevel. A release swaps the visuals back and plays the sound but
 * triggers nothing.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze;
using LordAmbermaze.Battle;

namespace LordAmbermaze.ActiveTiles
{
    public class BombFloorButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject _pressed;
        [SerializeField]
        private GameObject _unpressed;
        private bool _activated;
        private bool _lastActivated;
        private int _charactersOn;
        private IExplosionTrigerable[] _explosionTriggers;
        private IBlocker _blocker;
        private Animator _animator;
        private IBattleManager battleManager;

        private void Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            _animator = GetComponentInChildren<Animator>();
            // The lookup is by interface, so every component under the parent that implements
            // IExplosionTrigerable is collected once here, whatever its concrete type.
            _explosionTriggers = transform.parent.GetComponentsInChildren<IExplosionTrigerable>();
            battleManager = GetComponentInParent<IBattleManager>();
        }

        private void OnEnable()
        {
            // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled button from
            // reacting to turn ends.
            EventManager.StartListening(EventList.TurnFinished, Check);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, Check);
        }

        private void Check()
        {
            // Comparing with the last committed state means a button held down across several
            // turns fires its triggers once, not every turn.
            if (_activated != _lastActivated)
            {
                SoundManager.PlaySound(SoundType.ButtonSpringRelease, 0f, true, 0f, 0f, SoundGroup.Both);
                _pressed.SetActive(_activated);
                _unpressed.SetActive(!_activated);
                if (_activated) {
                    foreach(var trigger in _explosionTriggers) {
                        trigger.Trigger();
                    }
                }
            }
            // Updated even when nothing changed, so the next Check compares against this turn's
            // state.
            _lastActivated = _activated;
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Player") || collider.CompareTag("Enemy"))
            {
                OnEnter();
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.CompareTag("Player") || collider.CompareTag("Enemy"))
            {
                OnExit();
                // Skipped under a high-level block, so the release is then committed by the next
                // TurnFinished instead.
                if (!_blocker.IsBlocked(Blocks.HighLevel))
                {
                    Check();
                }
            }
        }

        private void OnEnter()
        {
            _charactersOn++;
            _activated = true;
        }

        private void OnExit()
        {
            _charactersOn--;
            // The button releases only when the last counted character has left.
            if (_charactersOn <= 0)
            {
                _activated = false;
            }
        }
    }
}
