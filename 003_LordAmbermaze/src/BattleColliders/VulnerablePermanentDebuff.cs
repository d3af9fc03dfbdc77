/*
 * Permanent vulnerability: once activated, each hit passed to OnGetHit gains a flat bonus, and no
 * turn counter ever ends it.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
    public class VulnerablePermanentDebuff : MonoBehaviour, ICharacterDebuff, ITakeHit
    {
        [SerializeField]
        private GameObject stunEffect;

        public bool Active { get; private set; }
        public CharacterDebuffType Type => CharacterDebuffType.Vulnerable;
        private int _damage = 1;

        public void Init()
        {
        }

        public void SetActive(bool active)
        {
            Active = active;
            stunEffect.SetActive(active);
        }

        public void Activate(DebuffDetails debuffDetails)
        {
            // Replaces any earlier amount instead of stacking.
            _damage = (int)debuffDetails.Amount;
            SetActive(true);
        }

        public void OnGetHit(ref DamageDetails damageDetails)
        {
            // Amount 2 turns a hit of 3 into 5.
            damageDetails.SetDamage(damageDetails.Amount + _damage);
        }
    }
}
