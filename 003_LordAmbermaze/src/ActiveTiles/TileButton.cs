/*
 * Counts colliders accepted by IsWatchedColliderType as they enter and leave, and commits the
 * pressed state in Check, which runs on each TurnFinished while enabled and right after a leave
 * unless the parent IBlocker reports Blocks.HighLevel. On a committed change it plays the sound on
 * press, swaps the visuals and calls OnTrigger or OffTrigger on an IButtonTrigger on the same
 * object, if present. Block shuts the button out of further trigger handling. The highlight
 * methods switch two optional overlays.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;

namespace LordAmbermaze.ActiveTiles
{
    public class TileButton : MonoBehaviour
    {
        /// <summary>
        /// A value of FloorButtonPressedTake plays nothing; any other value plays only on press,
        /// never on release.
        /// </summary>
        public SoundType sound = SoundType.ButtonSpringPressure;
        [SerializeField]
        private GameObject _pressed;
        [SerializeField]
        private GameObject _unpressed;
        [SerializeField]
        private GameObject _highlight;
        [SerializeField]
        private GameObject _doubleHightlight;
        /// <summary>
        /// _pressed is switched only when this is true, while _unpressed is switched whenever it is
        /// assigned.
        /// </summary>
        [SerializeField]
        private bool _hidePressed;
        /// <summary>
        /// Protected so subclasses such as SokobanTileButton can reset the press state directly.
        /// </summary>
        protected bool _activated;
        protected bool _blocked;
        protected bool _lastActivated;
        protected int _charactersOn;

        private IBlocker _blocker;
        private IButtonTrigger _trigger;

        private void Awake() {
            // Fetched in Awake so it is in place before Start and before any trigger callback
            // reaches Check.
            _trigger = GetComponent<IButtonTrigger>();
        }

        private void Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            Unhighlight();
        }

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, Check);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, Check);

        }
        public  void Highlight()
        {
            // All three highlight methods do nothing when _highlight is unassigned, even if
            // _doubleHightlight is set.
            if (_highlight == null)
                return;
            if (_doubleHightlight != null)
                _doubleHightlight.SetActive(false);
            _highlight.SetActive(true);
        }
        public void DoubleHighlight()
        {
            if (_highlight == null)
                return;
            if (_doubleHightlight != null)
                _doubleHightlight.SetActive(true);
            _highlight.SetActive(false);
        }
        public  void Unhighlight()
        {
        if (_highlight == null)
            return;
        if (_doubleHightlight != null)
                _doubleHightlight.SetActive(false);
            _highlight.SetActive(false);
        }

        /// <summary>
        /// Stops turn-end checks, zeroes the count and runs Check once. _activated is left as it
        /// was, so a pressed button stays pressed and sends no OffTrigger; Check only commits a
        /// change still pending.
        /// </summary>
        internal void Block()
        {
            _blocked = true;
            // Called directly to unsubscribe Check even though the component stays enabled.
            OnDisable();
            _charactersOn = 0;
            Check();
        }

        private void Check()
        {
            if (_activated != _lastActivated)
            {
                // The sound is gated on the press edge only.
                if (_activated && sound != SoundType.FloorButtonPressedTake)
                {
                    SoundManager.PlaySound(sound, 0f, true, 0f, 0f, SoundGroup.Both);
                }
                if (_hidePressed && _pressed != null)
                        _pressed.SetActive(_activated);
                if(_unpressed!=null)
                    _unpressed.SetActive(!_activated);
                // Without an IButtonTrigger the button still changes its visuals but signals
                // nothing.
                if (_trigger != null)
                {
                    if (_activated)
                    {
                        _trigger.OnTrigger();
                    }
                    else
                    {
                        _trigger.OffTrigger();
                    }
                }
            }
            _lastActivated = _activated;
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
                // Once blocked, neither entry nor exit changes the count.
                if (_blocked)
                    return;

            if (IsWatchedColliderType(collider))
            {
                OnEnter();
            }
        }
        /// <summary>
        /// Subclasses override this to narrow which colliders press the button; entry and exit use
        /// the same test, so counts stay paired.
        /// </summary>
        protected virtual bool IsWatchedColliderType(Collider2D collider) {
            return collider.CompareTag("Player") || collider.CompareTag("Enemy");
        }
        private void OnTriggerExit2D(Collider2D collider)
        {
            if (_blocked)
                return;
            if (IsWatchedColliderType(collider))
            {
                OnExit();
                // A high-level block defers committing the release to the next TurnFinished.
                if(!_blocker.IsBlocked(Blocks.HighLevel))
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
            // Only the last counted collider leaving releases the button.
            if (_charactersOn <= 0)
            {
                _activated = false;
            }
        }
    }
}
