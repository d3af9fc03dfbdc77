/*
 * Deals spike damage to whatever enters the trigger. Awake builds one DamageDetails of 2 Neutral
 * Spikes damage, and each entering collider that has an IBattleCollider receives a Hit; colliders
 * without one are ignored.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.TurnableObjects.Spikes
{
    public class SpikesCollider : MonoBehaviour
    {
        private int _damage = 2;
        private DamageDetails _damageDetails;

        #region UNITY

        private void Awake()
        {
            _damageDetails = new DamageDetails(
                _damage,
                Group.Neutral,
                DamageType.Spikes
            );
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            var recipient = collider.GetComponent<IBattleCollider>();
            recipient?.Hit(_damageDetails);
        }
        
        #endregion
    }
}
