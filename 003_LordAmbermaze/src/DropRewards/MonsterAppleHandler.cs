/*
 * Acts as the centralized handler for DropSource.monsterApple and decides on each call whether a
 * food item drops. The base chance is 10%. It is raised to 70% while HP is 1 or less, until a drop
 * uses the boost up; HP rising above 1 re-arms it. Two drops in a row start a penalty that blocks
 * the boosted chance for the next five calls.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class MonsterAppleHandler : ICentralizedDropHandler
    {
        public DropSource DropSource => DropSource.monsterApple;

        private float _commonDropChance = 0.1f; 
        private float _enchancedDropChance = 0.7f;
        private float chikenChance = 0.3f;
        private byte _maxPenalty = 5;
        
        private bool _isHpLow;
        private bool _enchancedChanceUsed;
        private byte _hitCounter;
        private byte _penaltyAmount;
        private bool IsDropChanceEnchanced => _isHpLow && !_enchancedChanceUsed;
        
        public MonsterAppleHandler()
        {
            PlayerState.OnHpChange += OnHpChange;
        }

        ~MonsterAppleHandler()
        {
            PlayerState.OnHpChange -= OnHpChange;
        }

        private void OnHpChange()
        {
            // _isHpLow changes only on PlayerState.OnHpChange, so it reflects the HP at the last
            // change event.
            _isHpLow = PlayerState.CurrentHp <= 1;
            if (!_isHpLow)
            {
                _enchancedChanceUsed = false;
            }
        }
        
        public void Drop(Vector2 position, Vector2[] customDirections)
        {
            float dropChance = _commonDropChance;
            // A pending penalty is spent one call at a time, and that call keeps the common 10%
            // even when HP is low.
            if (_penaltyAmount > 0)
            {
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
            
            // A miss breaks the streak of consecutive drops.
            _hitCounter = 0;
        }

        private void CreateDrop(Vector2 position, Vector2[] customDirections)
        {
            _hitCounter++;
            _enchancedChanceUsed = true;

            // From biome 1 on, 30% of drops are chiken and the rest apple. Without a LevelManager
            // instance, the drop is always an apple.
            DropType dropType = LevelManager.Instance != null 
                ? LevelManager.Instance.CurBiom >= 1 && Utils.SimpleChance(chikenChance)
                    ? DropType.chiken 
                    : DropType.apple
                : DropType.apple;
            
            DropsManager.Instance.CreateDrop(
                dropType, 
                position, 
                amount: 1, 
                true, 
                false, 
                SoundType.dropped,
                customDirections);
            
            // On the second consecutive drop, the counter reaches 2, resets to 0, and five penalty
            // calls begin.
            if (_hitCounter > 1)
            {
                _hitCounter = 0;
                _penaltyAmount = _maxPenalty;
            }
        }
    }
}
