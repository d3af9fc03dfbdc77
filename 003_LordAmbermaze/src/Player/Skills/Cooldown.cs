/*
 * Tracks one skill's charges per room, its turn cooldown and its resource checks, starting from a
 * SkillCooldownConfig. The constructor subscribes to global events: each finished turn counts the
 * cooldown down, and entering a room restores charges and clears the cooldown. Clearing a room
 * does the same and makes uses free until danger returns. OnUse starts the cooldown and spends a
 * charge, Upgrade changes the limits, and each change raises OnChange.
 */
using System;
using LordAmbermaze.Core;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class Cooldown
    {
        private SkillCooldownConfig _cooldownConfig;
        public int MaxWaitTurns;
        public int MaxChargesInRoom;
        public int WaitTurns;
        public int ChargesInRoom;
        public int ManaCost;
        /// <summary>
        /// Set by RoomCleared and reset by RoomDanger; while it is true, OnUse leaves ChargesInRoom
        /// unchanged.
        /// </summary>
        private bool _freeCharge;
        
        public event Action OnChange;
        public bool HaveUnlimitedCharges => _cooldownConfig.UnlimitedCharges;
        public bool NeedMana => _cooldownConfig.NeedMana;
        public bool NeedArrows => _cooldownConfig.NeedArrows;
        /// <summary>
        /// A charge must remain, no cooldown may be running, and mana, arrows and bombs must all
        /// suffice.
        /// </summary>
        public bool CouldUse => HaveCharges && !IsCooldown && HaveEnoughMana() && HaveEnoughArrows() && HaveEnoughBombs();
        /// <summary>
        /// True when a resource the skill needs is switched off in PlayerState, whatever the
        /// amounts are.
        /// </summary>
        public bool Disabled => IsArrowSkillDisabled() || IsManaSkillDisabled() || IsBombSkillDisabled();

        public bool HaveCharges => ChargesInRoom > 0 || HaveUnlimitedCharges;
        public bool IsCooldown => WaitTurns > 0;

        public Cooldown(SkillCooldownConfig cooldownConfig)
        {
            _cooldownConfig = cooldownConfig;
            MaxWaitTurns = _cooldownConfig.TurnsToCooldown;
            MaxChargesInRoom = _cooldownConfig.MaxUsesInRoom;
            ManaCost = _cooldownConfig.ManaCost;
            RestoreUseTimes();
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
            EventManager.StartListening(EventList.RoomChanged, RestoreUseTimes);
            EventManager.StartListening(EventList.RoomCleared, OnRoomCleared);
            EventManager.StartListening(EventList.RoomDanger, OnRoomDanger);
        }

        private void OnRoomDanger() => _freeCharge = false;
        private void OnRoomCleared()
        {
            _freeCharge = true;
            RestoreUseTimes();
        }
        
        public bool HaveEnoughMana()
        {
            if (!_cooldownConfig.NeedMana)
            {
                return true;
            }

            // Both the amount and the CouldUseMana flag must allow the use.
            return PlayerState.CurrentMana >= ManaCost && PlayerState.CouldUseMana;
        }
        
        public bool IsArrowSkillDisabled()
        {
            return _cooldownConfig.NeedArrows && !PlayerState.CouldUseArrows;
        }

        public bool IsBombSkillDisabled()
        {
            return _cooldownConfig.NeedBombs && !PlayerState.CouldUseBombs;
        }

        public bool IsManaSkillDisabled()
        {
            return _cooldownConfig.NeedMana && !PlayerState.CouldUseMana;
        }
        
        public bool HaveEnoughArrows()
        {
            if (_cooldownConfig.NeedArrows && !PlayerState.CouldUseArrows)
            {
                return false;
            }
            
            if (!_cooldownConfig.NeedArrows)
            {
                return true;
            }

            return PlayerState.CurrentArrows >= _cooldownConfig.ArrowsCost;
        }
        
        /// <summary>
        /// Only the CouldUseBombs flag is checked; no bomb count is compared.
        /// </summary>
        public bool HaveEnoughBombs()
        {
            if (_cooldownConfig.NeedBombs && !PlayerState.CouldUseBombs)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Share of the cooldown that has passed, 1 when ready. With MaxWaitTurns 2, OnUse sets
        /// WaitTurns to 3, which gives 0 (clamped from -0.5), then 0, 0.5 and 1 after each
        /// following turn.
        /// </summary>
        public float CooldownPercent()
        {
            if (MaxWaitTurns <= 0)
            {
                return 1f;
            }
            return Mathf.Clamp01(1f - (float)WaitTurns / MaxWaitTurns);
        }

        private void RestoreUseTimes()
        {
            WaitTurns = 0;
            ChargesInRoom = MaxChargesInRoom;
            OnChange?.Invoke();
        }

        /// <summary>
        /// WaitTurns is set one above MaxWaitTurns, so with MaxWaitTurns 2 the skill is ready again
        /// after three TurnFinished events; a MaxWaitTurns of 0 or less starts no cooldown.
        /// </summary>
        public void OnUse()
        {
            if (MaxWaitTurns > 0)
            {
                WaitTurns = MaxWaitTurns + 1;
            }

            if (!_freeCharge)
            {
                ChargesInRoom--;
            }
            
            OnChange?.Invoke();
        }
        
        private void OnTurnFinish()
        {
            if (WaitTurns <= 0)
            {
                return;
            }
            // The upper bound pulls WaitTurns down to a lowered MaxWaitTurns: after an upgrade
            // drops the maximum to 1, a WaitTurns of 3 becomes 1, not 2.
            WaitTurns = Math.Clamp(WaitTurns - 1, 0, Math.Max(MaxWaitTurns, 0));
            OnChange?.Invoke();
        }

        /// <summary>
        /// Adds charges to both the current and the maximum count. Reductions have no lower bound,
        /// and a MaxWaitTurns of 0 or below turns off the cooldown.
        /// </summary>
        public void Upgrade(SkillUpgradeEffect skillUpgradeEffect)
        {
            MaxWaitTurns -= skillUpgradeEffect.ReduceWaitTurns;
            ChargesInRoom += skillUpgradeEffect.AddCharges;
            MaxChargesInRoom += skillUpgradeEffect.AddCharges;
            ManaCost -= skillUpgradeEffect.ReduceManaCost;
            OnChange?.Invoke();
        }
    }
}
