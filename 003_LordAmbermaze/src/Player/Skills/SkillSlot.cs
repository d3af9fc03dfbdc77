/*
 * Holds a fixed skill type, a list of skill ids and the one skill currently assigned. Init must
 * supply both managers before ActivateSkill, SwitchSlot, SetFirst or SetSkill run, since those
 * calls use them. ActivateSkill looks up the id at the active position and turns a locked skill
 * into null. SetSkill then swaps that skill in, runs the unset and set hooks, and notifies the
 * slot manager. Equality and hashing depend on SlotId alone.
 */
using System;

using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class SkillSlot {
        public int SlotId {
            get;
            private set;
        }
        public int SlotPos
        {
            get; private set;
        }
        public string Button {
            get;
            private set;
        }
        public SkillType SkillType {
            get;
            private set;
        }
        SkillSlotsManager _manager;
        SkillsManager _skillsManager;
        public int[] SkillIds { get; private set; }
        private int activeSkillPos;
        public Skill Skill { get; private set; }
        /// <summary>
        /// Hashing on SlotId alone matches Equals, so slots with the same id count as one key in
        /// sets and dictionaries.
        /// </summary>
        public override int GetHashCode() {
            return SlotId.GetHashCode();
        }

        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }
            return ((SkillSlot)obj).SlotId == SlotId;
        }

        public static bool operator ==(SkillSlot lhs, SkillSlot rhs) 
        {
            if (ReferenceEquals(lhs, null)) {
                if (ReferenceEquals(rhs, null)) {
                    return true;
                }
                return false;
            }
            return lhs.Equals(rhs);
        }
        public static bool operator !=(SkillSlot lhs, SkillSlot rhs) {
            return !(lhs == rhs);
        }

        public SkillSlot(int slotId, int slotPos, SkillType skillType, string buttonName, int[] skillsIds) {
            SlotId = slotId;
            SlotPos = slotPos;
            SkillType = skillType;
            Button = buttonName;
            SkillIds = skillsIds;
        }

        public void Init(SkillSlotsManager manager, SkillsManager skillsManager) {
            this._manager = manager;
            this._skillsManager = skillsManager;
        }

        public void ActivateSkill() {
            int skillId = SkillIds[activeSkillPos];
            Skill newSkill = _skillsManager.GetSkill(skillId);
            if (newSkill != null && !newSkill.IsUnlocked)
            {
                newSkill = null;
            }
            SetSkill(newSkill);
        }
        public void UpdateSkill() {

        }

        public void SwitchSlot() {
            // Only positions 0 and 1 are ever used, so SkillIds needs at least two entries or the
            // lookup in ActivateSkill throws.
            activeSkillPos = activeSkillPos == 0 ? 1 : 0;
            ActivateSkill();
        }

        public void SetSkill(Skill skill) {
            // A skill of another type is ignored without notice, while null passes and clears the
            // slot.
            if (skill != null && SkillType != skill.SkillType) {
                return;
            }
            // Assigning the current skill again returns early, so hooks and the manager
            // notification run only on a real change.
            if (ReferenceEquals(skill, Skill)) {
                return;
            }

            Skill?.OnUnsetFromSlot();
            Skill = skill;
            Skill?.OnSetInSlot();
            _manager.OnSkillSet(this, skill);
        }

        /// <summary>
        /// Skips the type check, the old skill's unset hook and the manager notification, and a
        /// null skill throws.
        /// </summary>
        public void Load(Skill skill) {
            Skill = skill;
            skill.OnSetInSlot();
        }

        public void OnActivate() {
            Skill.OnActivate();
        }

        internal void SetFirst() {
            activeSkillPos = 0;
            ActivateSkill();
        }
    }
}
