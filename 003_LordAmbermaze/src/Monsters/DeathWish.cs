/*
 * On death, fires a child attacker and a serialized UnityEvent, but only when the death event
 * passes true.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Monsters
{
    public class DeathWish : MonoBehaviour, IHaveOnDeathDamageEventHandler
    {
        [SerializeField] private UnityEvent _event;
        private IAttacker _attacker;

        public void Init(Transform moveTransform)
        {
            // The attacker receives the battle manager from the parents and the transform to move.
            // If there is no attacker, the later attack is skipped.
            IBattleManager b = GetComponentInParent<IBattleManager>();
            _attacker = GetComponentInChildren<IAttacker>();
            _attacker?.Init(b, moveTransform);
        }
        
        public void OnDeathEvent(bool handler)
        {
            if (!handler) return;
            _attacker?.Attack(Vector2.zero, null);
            _event?.Invoke();
        }
    }
}
