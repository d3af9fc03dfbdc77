/*
 * A pressure button that makes its own IAttacker attack on the turn it becomes pressed. Start
 * initialises that attacker with the parent battle manager and this transform, then subscribes
 * Check to TurnFinished. Player- and Enemy-tagged colliders are counted on enter and exit; Check
 * commits a change once per turn end, or at once after an exit when the parent IBlocker is not
 * high-level blocked. Only the change to pressed attacks.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.Battle;

namespace LordAmbermaze.ActiveTiles
{
    public class ExplosionFloorButton : MonoBehaviour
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
        private IAttacker _attacker;

        private void Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            var bm = GetComponentInParent<IBattleManager>();
            _triggers = transform.parent.GetComponentsInChildren<FireOnTrigger>();
            // The IAttacker must be on this same GameObject.
            _attacker = GetComponent<IAttacker>();
            // Init runs before the subscription below, so the attacker is initialised before any
            // TurnFinished can reach Check.
            _attacker.Init(bm, transform);

            EventManager.StartListening(EventList.TurnFinished, Check);
        }


        private void Check()
        {
            if (_activated != _lastActivated)
            {
                SoundManager.PlaySound(SoundType.ButtonSpringPressure, 0f, true, 0f, 0f, SoundGroup.Both);
                _pressed.SetActive(_activated);
                _unpressed.SetActive(!_activated);
                if (_activated)
                {
                    // Called with a zero direction and a null second argument; what the attack
                    // hits is decided by the IAttacker.
                    _attacker.Attack(Vector2.zero,null);
                    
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
                // A high-level block defers the release to the next TurnFinished.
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
            // Only the last counted character leaving releases the button.
            if (_charactersOn <= 0)
            {
                _activated = false;
            }
        }

    }
}
