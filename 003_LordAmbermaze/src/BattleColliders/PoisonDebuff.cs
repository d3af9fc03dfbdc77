/*
 * Poison status on a character: Activate arms it with a damage amount and a turn count, and
 * OnTurnStart counts the turns down. Damage lands once, when the count reaches zero, through the
 * IBattleCollider found under the grandparent in Init. OnDeathEvent zeroes the count so no damage
 * is dealt after death.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
    public class PoisonDebuff : MonoBehaviour, ICharacterDebuff, ITurnStarter, IHaveOnDeathEvent
    {

        [SerializeField]
        private GameObject stunEffect;

        public bool Active { get; private set; }
        public CharacterDebuffType Type => CharacterDebuffType.Posion;
        private int _duration;
        private int _damage = 1;
        private IBattleCollider _battleCollider;

        public void Init()
        {
            // Must run before DoDamage; if no collider is found, the hit is skipped but the effect
            // still plays.
            _battleCollider = transform.parent.parent.GetComponentInChildren<IBattleCollider>();
        }

        public void SetActive(bool active)
        {
            Active = active;
            stunEffect.SetActive(active);
        }

        private void DoDamage()
        {
            var details = new DamageDetails(_damage, Group.None, DamageType.Poison);
            _battleCollider?.Hit(details);
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.poison, transform.position, null, default, transform);
        }

        public void Activate(DebuffDetails debuffDetails)
        {
            if (Active)
            {
                // A re-applied poison stacks damage but resets the duration, e.g. 1 then 2 gives 3
                // damage.
                _damage += (int)debuffDetails.Amount;
            } else 
            {
                _damage = (int)debuffDetails.Amount;
            }            
            // The extra turn offsets the decrement in OnTurnStart: Duration 2 gives 3, so damage
            // lands on the third turn start.
            _duration = (int)debuffDetails.Duration + 1;
            SetActive(true);
        }

        public void OnTurnStart()
        {
            // An already expired or never armed debuff stays inactive and deals nothing.
            if (_duration <= 0)
            {
                return;
            }
            _duration--;
            if (_duration <= 0)
            {
                SetActive(false);
                DoDamage();
            }
        }

        public void OnDeathEvent()
        {
            _duration = 0;
            SetActive(false);
        }
    }
}
