/*
 * Owns the player's five skill slots and keeps their contents in step with the saved SlotsState.
 * Each slot is initialized with this manager and the SkillsManager. Slot edits come back through
 * OnSkillSet, which saves the new skill id and raises OnSlotChanged with the slot id;
 * SkillActionsManager uses that event to rebind its actions. A skill sits in only one slot, so
 * setting it removes it from any other.
 */
using System;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.State;
using LordAmbermaze.UI.Admin;

namespace LordAmbermaze.Player.Skills
{
    public class SkillSlotsManager
    {
        public SkillSlot[] SkillSlots { get; } = new[]
        {
            new SkillSlot(0, 1, SkillType.Sword, Buttons.Skill1,
                new[] { 16, 16 }),
            new SkillSlot(1, 5, SkillType.Bow, Buttons.Skill5,
                new[] { 11, 13 }),
            new SkillSlot(2, 2, SkillType.Common, Buttons.Skill2,
                new[] { 9, 10 }),
            new SkillSlot(3, 3, SkillType.Common, Buttons.Skill3,
                new[] { 2, 14 }),
            new SkillSlot(4, 4, SkillType.Common, Buttons.Skill4,
                new[] { 1, 15 }),

        };
        
        private SkillsManager _skillsManager;
        
        public event Action<int> OnSlotChanged;

        public SkillSlotsManager(SkillsManager skillsManager)
        {
            _skillsManager = skillsManager;
            foreach (var slot in SkillSlots)
                slot.Init(this, _skillsManager);

            // Only when the admin settings ask for it, ActivateSkills is scheduled through
            // Utils.SetTimeOut with a delay of 2.
            if (AdminSettings.HaveInitActiveSkills())
                Utils.SetTimeOut(ActivateSkills, 2);
        }

        public void ActivateSlots()
        {
            foreach (var slot in SkillSlots)
                slot.ActivateSkill();
        }

        public void SwitchSlots()
        {
            // Does nothing unless at least one of the four permanent counters equals 1.
            if (!new Condition(StorageType.PermanentCounter, "14", 1, comparators.Equal).Test()
                && !new Condition(StorageType.PermanentCounter, "15", 1, comparators.Equal).Test()
                && !new Condition(StorageType.PermanentCounter, "10", 1, comparators.Equal).Test()
                && !new Condition(StorageType.PermanentCounter, "13", 1, comparators.Equal).Test())
                return;
                
            foreach (var slot in SkillSlots)
                slot.SwitchSlot();
            
            EventManager.TriggerEvent("SwitchSlots");
        }

        /// <summary>
        /// Runs SetFirst on every slot and announces each slot id, so listeners rebind all of them.
        /// </summary>
        public void CheckSlots()
        {
            foreach (var slot in SkillSlots)
            {
                slot.SetFirst();
                OnSlotChanged?.Invoke(slot.SlotId);
            }
        }

        private void ActivateSkills()
        {
        }

        public SkillSlot GetSlot(int slotId)
        {
            return Array.Find(SkillSlots, slot => slot.SlotId == slotId);
        }

        /// <summary>
        /// A slot whose saved id matches no skill is left unchanged.
        /// </summary>
        public void Load()
        {
            foreach (var skillSlot in SkillSlots)
            {
                var skillId = Storage.Instance.DataS.SlotsState.GetSkill(skillSlot.SlotId);
                var skill = _skillsManager.GetSkill(skillId);
                if (skill != null)
                    skillSlot.Load(skill);
            }
        }

        public int GetSkill(int slotId)
        {
            return Storage.Instance.DataS.SlotsState.GetSkill(slotId);
        }

        public void OnSkillSet(SkillSlot slot, Skill skill)
        {
            if (skill != null)
                RemoveUsedSkill(skill.Id, slot);

            // An emptied slot is saved as -1.
            Storage.Instance.DataS.SlotsState.SetSkill(slot.SlotId, skill?.Id ?? -1);
            OnSlotChanged?.Invoke(slot.SlotId);
        }

        private void RemoveUsedSkill(int skillId, SkillSlot slotException)
        {
            // Iterates over a copy of the array. A match means the skill was already in another
            // slot; that slot is emptied, removed from storage and announced.
            foreach (var slot in SkillSlots.ToList())
            {
                if(slot == slotException) continue;
                if(slot.Skill == null) continue;
                if (slot.Skill.Id == skillId)
                {
                   // Emptying the other slot unsets the skill that this slot has just set, so it is set again here.
                   slot.SetSkill(null);
                   slotException.Skill.OnUnsetFromSlot();
                   slotException.Skill.OnSetInSlot();
                   Storage.Instance.DataS.SlotsState.Remove(slot.SlotId);
                   OnSlotChanged?.Invoke(slot.SlotId);
                }
            }
        }

        /// <summary>
        /// Puts a newly obtained skill into the first empty slot of its type; if none is free, the
        /// skill stays out of any slot.
        /// </summary>
        internal void OnBySkill(Skill skill)
        {
            var emptySlot = GetEmptySlot(skill.SkillType);
            emptySlot?.SetSkill(skill);
        }

        private SkillSlot GetEmptySlot(SkillType skillType)
        {
            return Array.Find(SkillSlots, slot => slot.SkillType == skillType && slot.Skill == null);
        }
    }
}
