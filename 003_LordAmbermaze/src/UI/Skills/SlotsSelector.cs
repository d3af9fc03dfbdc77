/*
 * Moves a highlight along a row of skill slots like SlotSelector, but reports the clicked slot's
 * index rather than the slot itself. Input runs from CustomUpdate through the horizontal input
 * into OnSelect and OnClick.
 */
using System;
using WELSANIA.Core.Selector;
using LordAmbermaze.Core;

namespace LordAmbermaze.UI.Skills
{
    public class SlotsSelector : ISelector
    {
        private readonly ISelectorInput _selectorInput;
        private readonly IListSelector _selector;

        private readonly SkillSlotSetupUI[] _skillSlots;

        private readonly Action<int> _onClick;

        public SlotsSelector(SkillSlotSetupUI[] skillSlots, Action<int> onSlotClick)
        {
            _skillSlots = skillSlots;
            _onClick = onSlotClick;
            _selector = new ListSelector(skillSlots.Length);
            _selectorInput = new HorizontalListSelectorInput(_selector, OnSelect, OnClick);
        }

        public void CustomUpdate()
        {
            _selectorInput.CustomUpdate();
        }
        
        /// <summary>
        /// Unlike Deactivate, this does not call the selector's Refresh; it only moves the
        /// highlight to slot 0.
        /// </summary>
        public void Activate()
        {
            OnSelect(0);
        }
        
        public void Deactivate()
        {
            _selector.Refresh();
            DeselectAll();
        }

        private void DeselectAll()
        {
            foreach (var skillSlot in _skillSlots)
            {
                skillSlot.Deselect();
            }
        }

        private void OnSelect(int selectedId)
        {
            DeselectAll();
            _skillSlots[selectedId].Select();
        }

        private void OnClick(int selectedId)
        {
            // With a null callback, clicks are ignored.
            _onClick?.Invoke(selectedId);
        }
    }
}
