/*
 * A pressure button that, on the turn it becomes pressed, calls Trigger on every FireOnTrigger
 * found under its parent. Player and Enemy tags are counted, but only for colliders in the same
 * scene as the button, compared by scene handle. Check commits the state on each TurnFinished
 * while enabled, and straight after a leave unless the parent IBlocker reports Blocks.HighLevel. A
 * release swaps the visuals but fires nothing.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;

namespace LordAmbermaze.ActiveTiles
{
    public class FloorButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject _pressed;
        [SerializeField]
        private GameObject _unpressed;
        private FireOnTrigger[] _triggers;
        private bool _activated;
        private bool _lastActivated;
        private int _charactersOn;
        private IBlocker _blocker;

        private void Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            // Collected once in Start, so FireOnTrigger components added under the parent later
            // are not fired.
            _triggers = transform.parent.GetComponentsInChildren<FireOnTrigger>();
        }

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, Check);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, Check);
        }

        private void Check()
        {
            if (_activated != _lastActivated)
            {
                // The sound plays on press and on release alike.
                SoundManager.PlaySound(SoundType.ButtonSpringPressure, 0f, true, 0f, 0f, SoundGroup.Both);
                _pressed.SetActive(_activated);
                _unpressed.SetActive(!_activated);
                if (_activated) {
                    foreach(var trigger in _triggers) {
                        trigger.Trigger();
                    }
                }
            }
            _lastActivated = _activated;
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            // Colliders from another loaded scene are ignored on entry and on exit alike, so one
            // never counted on entry is never subtracted on exit.
            if (collider.gameObject.scene.handle != gameObject.scene.handle)
                return;
            if (collider.CompareTag("Player") || collider.CompareTag("Enemy"))
            {
                OnEnter();
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.gameObject.scene.handle != gameObject.scene.handle)
                return;
            if (collider.CompareTag("Player") || collider.CompareTag("Enemy"))
            {
                OnExit();
                if (!_blocker.IsBlocked(Blocks.HighLevel))
                {
                    // Under a high-level block the release waits for the next TurnFinished.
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
            // Two characters on the button keep it pressed until both have left.
            if (_charactersOn <= 0)
            {
                _activated = false;
            }
        }
    }
}
