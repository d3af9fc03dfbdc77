/*
 * Pairs a SkillSlot with the scene ISkillAction that performs its skill. It reads id, position,
 * button, type and usability from the slot, and forwards activation so the slot learns when the
 * skill fired.
 */
using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class SkillActionSlot
    {
        public ISkillAction SkillAction { get; private set; }
        
        private SkillSlot _skillSlot;
        public int SlotId => _skillSlot.SlotId;
        public int SlotPos => _skillSlot.SlotPos;

        public bool IsEmpty => SkillAction == null;
        public string Button => _skillSlot.Button;

        private event Action _onChange;
        public bool Active { get; private set; }
        
        public SkillType SkillType => _skillSlot.SkillType;
        /// <summary>
        /// Usable only when the cooldown allows it and the skill is owned.
        /// </summary>
        public bool CouldUse => _skillSlot.Skill.CouldUse && _skillSlot.Skill.IsUnlocked;
        public bool Disabled => _skillSlot.Skill.Disabled;

        public SkillActionSlot(SkillSlot skillSlot)
        {
            _skillSlot = skillSlot;
        }
        
        public void SetSkill(ISkillAction skillAction)
        {
            // A non-null action of a different skill type is ignored and the old action stays;
            // null always clears the slot.
            if (skillAction != null && SkillType != skillAction.SkillType)
                return;
            SkillAction = skillAction;
        }

        /// <summary>
        /// Checks only the cooldown, not ownership. OnSkillActivate is passed on so the action can
        /// report the moment the skill actually fires.
        /// </summary>
        public void Activate(Action onDeactivate)
        {
            if (!_skillSlot.Skill.CouldUse)
                return;
            
            SkillAction.Activate(onDeactivate, OnSkillActivate);
        }

        public void OnSkillActivate()
        {
            _skillSlot.OnActivate();
        }

        public void Deactivate()
        {
            Active = false;
        }

        public void MakeUpdate()
        {
            SkillAction.MakeUpdate();
        }

        
    }
}
