/*
 * When its owner dies, every active DestructionAttacker under the configured container, the
 * container included, is told to run its destruction.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
  
    public class ProjectileSource : MonoBehaviour, IHaveOnDeathEvent
    {
        [SerializeField] private Transform container;
        
        public void OnDeathEvent()
        {
            var attackers = container.GetComponentsInChildren<DestructionAttacker>();

            foreach (var attacker in attackers)
            {
                attacker.Destruction();
            }
        }
    }
}
