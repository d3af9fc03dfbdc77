/*
 * Acts as the centralized handler for DropSource.monsterMana and is gated by the MonstersDropMana
 * active effect. Otherwise it follows the apple handler's rules: a 10% base chance, 70% once while
 * mana is 1 or less, and five penalty calls after two drops in a row.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using PlayerState = LordAmbermaze.Player.PlayerState;
using static LordAmbermaze.Player.State.GameMaster;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class MonsterManaHandler : ICentralizedDropHandler
    {
        public DropSource DropSource => DropSource.monsterMana;

        private float _commonDropChance = 0.1f; 
        private float _enchancedDropChance = 0.7f;
        private byte _maxPenalty = 5;
        
        private bool _isManaLow;
        private bool _enchancedChanceUsed;
        private byte _hitCounter;
        private byte _penaltyAmount;
        private bool IsDropChanceEnchanced => _isManaLow && !_enchancedChanceUsed;
        
        public MonsterManaHandler()
        {
            PlayerState.OnManaChange += OnManaChange;
        }

        ~MonsterManaHandler()
        {
            PlayerState.OnManaChange -= OnManaChange;
        }

        private void OnManaChange()
        {
            // The boost is re-armed only by a mana change event that leaves mana above 1.
            _isManaLow = PlayerState.CurrentMana <= 1;
            if (!_isManaLow)
            {
                _enchancedChanceUsed = false;
            }
        }
        
        public void Drop(Vector2 position, Vector2[] customDirections)
        {
            // Unless UseEffect returns a positive value, the call ends here without rolling and
            // without touching the streak or penalty counters.
            if (PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.MonstersDropMana, false) <= 0)
                return;
            
            float dropChance = _commonDropChance;
            if (_penaltyAmount > 0)
            {
                // Penalty calls keep the common 10% chance; for example, after two straight drops,
                // the next five calls ignore low mana.
                _penaltyAmount--;
            }
            else if(IsDropChanceEnchanced)
            {
                dropChance = _enchancedDropChance;
            }
           
            if (Utils.SimpleChance(dropChance))
            {
                CreateDrop(position, customDirections);
                return;
            }
            
            // A miss resets the streak, so only back-to-back drops trigger the penalty.
            _hitCounter = 0;
        }

        private void CreateDrop(Vector2 position, Vector2[] customDirections)
        {
            _hitCounter++;
            _enchancedChanceUsed = true;
            
            DropsManager.Instance.CreateDrop(
                DropType.mana, 
                position, 
                amount: 1, 
                true, 
                false, 
                SoundType.dropped,
                customDirections);
            
            if (_hitCounter > 1)
            {
                _hitCounter = 0;
                _penaltyAmount = _maxPenalty;
            }
        }
    }
}
