/*
 * Serializable cooldown and resource settings for one skill, read by Cooldown when it is
 * constructed.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    [Serializable]
    public class SkillCooldownConfig
    {
        public bool UnlimitedCharges;
        public int MaxUsesInRoom;
        public int TurnsToCooldown;
        public bool NeedMana;
        public bool NeedArrows;
        public bool NeedBombs;
        /// <summary>
        /// Compared with PlayerState.CurrentArrows in Cooldown.HaveEnoughArrows; ManaCost is copied
        /// into Cooldown so that upgrades can lower it.
        /// </summary>
        public int ArrowsCost;
        public int ManaCost;
    }
}
