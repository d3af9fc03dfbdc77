/*
 * Maps slot ids to equipped skill ids, and slot positions to slot ids. SetSkill keeps a skill in
 * at most one slot, and OnSlotChanged is raised for each slot whose contents change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LordAmbermaze.Player.State.Slots {
    [Serializable]
    public class SlotState {
        public Dictionary<int, int> _skillSlots;
        public Dictionary<int, int> _slotsPos;

        /// <summary>
        /// The event's backing field is not serialized, so a deserialized copy starts with no
        /// listeners.
        /// </summary>
        [field: NonSerialized]
        public event Action<int> OnSlotChanged;

        public SlotState() {
            _skillSlots = new Dictionary<int,int>();
            // Position 1 maps to slot 0, position 5 to slot 1, and positions 2 to 4 map to slots
            // of the same number.
            _slotsPos = new Dictionary<int, int> {
                {1, 0},
                {2, 2},
                {3, 3},
                {4, 4},
                {5, 1},
            };
        }
        
        public int GetSlotIdByPos(int slotPos) {
            // A position outside 1 to 5 throws KeyNotFoundException.
            return _slotsPos[slotPos];
        }

        public void SetSkill(int slotId, int skillId) {
            // Example: skill 7 is in slot 2 and is set into slot 0. Slot 2 is emptied and raises
            // its event, then slot 0 is filled and raises its event.
            RemoveUsedSkill(skillId, slotId);
            _skillSlots[slotId] = skillId;
            OnSlotChanged?.Invoke(slotId);
        }

        public void Remove(int slotId) {
            _skillSlots.Remove(slotId);
            OnSlotChanged?.Invoke(slotId);
        }

        private void RemoveUsedSkill(int skillId, int slotExceptionId) {
            // The keys are copied first, because removing entries while enumerating the dictionary
            // itself would throw.
            var slotIds = _skillSlots.Keys.ToList();
            foreach (var slotId in slotIds) {
                if (slotId == slotExceptionId) {
                    continue; 
                }
                if (_skillSlots[slotId] == skillId) {
                    _skillSlots.Remove(slotId);
                    OnSlotChanged?.Invoke(slotId);
                }
            }
        }

        public int GetSkill(int slotId) {
            // -1 marks an empty slot.
            return _skillSlots.TryGetValue(slotId, out var skillId) ? skillId : -1;
        }
        
        public IEnumerable<int> GetUsedSkills() {
            return _skillSlots.Values.ToArray();
        }
        
        public bool IsSkillEquipped(int skillId) {
            return GetUsedSkills().Any(id => id == skillId);
        }

        public void Restore(SlotState slotsState) {
            // Takes the other instance's dictionaries by reference, not as copies. It raises no
            // OnSlotChanged events and keeps the current listeners.
            _skillSlots = slotsState._skillSlots;
            _slotsPos = slotsState._slotsPos;
        }
    }
}
