/*
 * Counts Player- and Enemy-tagged colliders standing on the button and turns that count into a
 * pressed or released state. The state is committed only in Check, which runs on each TurnFinished
 * event while the component is enabled, and also straight after a character leaves unless the
 * parent IBlocker reports Blocks.HighLevel. On a committed change a sound plays and the pressed
 * and unpressed visuals swap. A change to pressed calls OnButtonActivate on every BombPit found
 * under the same parent.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze;
using LordAmbermaze.Battle;

namespace LordAmbermaze.ActiveTiles
{
    public class BombButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject _pressed;
        [SerializeField]
        private GameObject _unpressed;
        /// <summary>
        /// _activated is the live state set by trigger callbacks; _lastActivated is the state Check
        /// last committed, so Check reacts only when the two differ.
        /// </summary>
        private bool _activated;
        private bool _lastActivated;
        private int _charactersOn;
        private BombPit[] _bombPits;
        private IBlocker _blocker;
        private Animator _animator;
        private IBattleManager battleManager;

        private void Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            _animator = GetComponentInChildren<Animator>();
            // The pits are gathered once here from the parent's children, so a BombPit added under
            // the parent later is not notified.
            _bombPits = transform.parent.GetComponentsInChildren<BombPit>();
            battleManager = GetComponentInParent<IBattleManager>();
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
            // Example: a character steps on, so _activated is true while _lastActivated is false,
            // and the next TurnFinished presses the button and notifies the pits; a release plays
            // the sound and swaps visuals but spawns nothing.
            if (_activated != _lastActivated)
            {
                SoundManager.PlaySound(SoundType.ButtonSpringRelease, 0f, true, 0f, 0f, SoundGroup.Both);
                _pressed.SetActive(_activated);
                _unpressed.SetActive(!_activated);
                if (_activated) {
                    foreach(var bombPit in _bombPits) {
                        bombPit.OnButtonActivate();
                    }
                }
            }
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
                // Entering waits for the turn to end, but leaving commits at once unless a
                // high-level block is set.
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
            // With two characters on, the first to leave drops the count to 1 and the button stays
            // pressed; only the last one releases it.
            _charactersOn--;
            if (_charactersOn <= 0)
            {
                _activated = false;
            }
        }
    }
}
