/*
 * Stun status that stays active for a number of turn starts; unlike poison, repeated stuns add
 * their turns together.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
    public class StunDebuff : MonoBehaviour, ICharacterDebuff, ITurnStarter
    {

        [SerializeField]
        private GameObject stunEffect;

        public bool Active { get; private set; }
        public CharacterDebuffType Type => CharacterDebuffType.Stun;
        private int _duration;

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
            // Adds rather than resets, e.g. 1 turn left plus Duration 2 gives 1 + 3 = 4.
            _duration += (int)debuffDetails.Duration + 1;
            SetActive(true);
        }

        public void OnTurnStart()
        {
            // Guards against counting below zero when no stun is running.
            if (_duration <= 0)
            {
                return;
            }
            _duration--;
            if (_duration <= 0)
            {
                SetActive(false);
            }
        }
    }
}
