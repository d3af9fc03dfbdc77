/*
 * Moves a highlight along a fixed row of skill slots and hands the clicked slot object to the
 * owner. A list selector tracks the index, horizontal input turns player input into OnSelect and
 * OnClick calls, and CustomUpdate must run every frame while the row is active.
 */
using WELSANIA.Core.Selector;
using System;
using LordAmbermaze.Core;
using LordAmbermaze.Player.Skills;

namespace LordAmbermaze.UI.Skills
{
    public class SlotSelector : ISelector
    {
        private SkillSlotSetupUI[] _skillSlots;

        private readonly IListSelector _selector;
        private readonly ISelectorInput _selectorInput;
        private readonly Action<SkillSlotSetupUI> _onSlotClick;

        public SlotSelector(SkillSlotSetupUI[] skillSlots, Action<SkillSlotSetupUI> onSlotClick)
        {
            _skillSlots = skillSlots;
            _selector = new ListSelector(_skillSlots.Length);
            _selectorInput = new HorizontalListSelectorInput(_selector, OnSelect, OnClick);
            _onSlotClick = onSlotClick;
        }
        
        /// <summary>
        /// Deselects every slot before selecting the new one, so only that slot stays highlighted.
        /// </summary>
        private void OnSelect(int selectedId)
        {
            var skillSlot = GetSlot(selectedId);
            DeselectAll();
            skillSlot.Select();
        }

        private void OnClick(int selectedId)
        {
            var skillSlot = GetSlot(selectedId);
            _onSlotClick.Invoke(skillSlot);
        }

        private SkillSlotSetupUI GetSlot(int selectedId)
        {
            return _skillSlots[selectedId];
        }

        private void DeselectAll()
        {
            foreach (var skillSlot in _skillSlots)
            {
                skillSlot.Deselect();
            }
        }

        public void CustomUpdate()
        {
            _selectorInput.CustomUpdate();
        }

        public void Deactivate()
        {
            _selector.Refresh();
            DeselectAll();
        }
        
        /// <summary>
        /// Resets the selector, then highlights slot 0; with an empty slot array, GetSlot(0)
        /// throws.
        /// </summary>
        public void Activate()
        {
            _selector.Refresh();
            OnSelect(0);
        }

        /// <summary>
        /// Asks every slot to drop the skill, so it leaves any slot that holds it.
        /// </summary>
        public void RemoveSkill(Skill skill)
        {
            foreach (var skillSlot in _skillSlots)
            {
                skillSlot.RemoveSkill(skill);
            }
        }
    }
}
