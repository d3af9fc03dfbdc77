/*
 * Raises WinChallenge when a collider tagged Player or Enemy enters this trigger, and conditions
 * that listen for it treat the challenge as won.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Challenges.Conditions
{
    public class WinChallengeTile : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Player") || collider.CompareTag("Enemy"))
            {
                EventManager.TriggerEvent(EventList.WinChallenge);
            }
        }
    }
}
