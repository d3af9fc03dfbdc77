/*
 * A slime tile that waits for an Enemy to stand on it and, at the next TurnFinished, hits that
 * enemy through its IBattleCollider, destroys itself and reports its position to the MucusOnWait
 * instance. Only the latest Enemy to enter is remembered, and it is forgotten only when that same
 * collider exits.
 */
using WELSANIA.Core;
using LordAmbermaze.Damage;
using UnityEngine;
using LordAmbermaze.Core;

namespace LordAmbermaze.ActiveTiles
{
    public class MucusArtifact : MonoBehaviour
    {
        [SerializeField]
        private int _damage = 1;
        private bool _activated;
        private Collider2D _collider;
        private IDamageHandler _damageHandler;
        private DamageDetails _damageDetails;

        private void Start()
        {
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            EventManager.StartListening(EventList.TurnFinished, Check);
            // Built once in Start from the serialized _damage, so changing _damage afterwards does
            // not change the hit.
            _damageDetails = new DamageDetails(_damage, Group.Ally, DamageType.Common);
        }

        private void OnDestroy()
        {
            // Unsubscribing on destroy stops TurnFinished from calling Check on a destroyed
            // artifact.
            EventManager.StopListening(EventList.TurnFinished, Check);
        }

        private void Check()
        {
            if (_activated)
            {
                // The null-conditional call skips the hit when the enemy has no IBattleCollider,
                // but the artifact is still destroyed.
                _collider.GetComponent<IBattleCollider>()?.Hit(_damageDetails);
                // Destroy takes effect at the end of the frame, so transform.position is still
                // readable on the next line.
                Destroy(gameObject);
                Player.Triggers.MucusOnWait.Instance.OnSlimeDestroy(transform.position);
            }
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Enemy"))
            {
                _collider = collider;
                _activated = true;
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            // Exits of any other collider are ignored, so the remembered enemy keeps the artifact
            // armed.
            if (_collider == collider)
            {
                _activated = false;
                _collider = null;
            }
        }
    }
}
