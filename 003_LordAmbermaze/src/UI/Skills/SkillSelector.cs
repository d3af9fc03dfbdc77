/*
 * Connects a row-based grid selector to a list of skill UI elements. RowListSelector is built from
 * the element count and row length. RowSelectorInput receives OnSelect and OnClick as callbacks
 * and is polled from CustomUpdate. OnSelect moves the highlight to one element. OnClick hands the
 * chosen skill's id to the callback unless that skill is locked. Activate marks the skill
 * currently in use and starts the cursor on the first element; Deactivate clears both the marks
 * and the highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using WELSANIA.Core.Selector;
using LordAmbermaze.Core;
using LordAmbermaze.Player.Skills.Description;

namespace LordAmbermaze.UI.Skills
{
    public class SkillSelector: ISelector
    {
        private readonly ITableSelectorInput _selectorInput;
        private readonly ITableSelector _selector;

        private readonly Action<int> _onClick;
        private List<SkillSetupEl> _skills;

        public SkillSelector(List<SkillSetupEl> skills, Action<int> onSkillClick, int rowLength)
        {
            _skills = skills;
            _onClick = onSkillClick;
            _selector = new RowListSelector(skills.Count(), rowLength);
            _selectorInput = new RowSelectorInput(_selector, OnSelect, OnClick);
        }

        /// <summary>
        /// Only the element list is replaced. The selector built in the constructor is not rebuilt,
        /// so its positions are used as indexes into the new list.
        /// </summary>
        public void UpdateList(List<SkillSetupEl> skills)
        {
            _skills = skills;
        }

        public void Activate(int skillId)
        {
            // The in-use skill is marked first, then index 0 is highlighted, so every activation
            // starts at the first element.
            OnPrevSelected(skillId);
            OnSelect(0);
            _selector.Refresh();
        }

        private void OnPrevSelected(int prevSelectedSkillId)
        {
            foreach (var skill in _skills)
                skill.PrevSelect(skill.SkillId == prevSelectedSkillId);
        }

        private void PrevDeselectAll()
        {
            foreach (var skill in _skills)
                skill.PrevSelect(false);
        }

        public void CustomUpdate()
        {
            _selectorInput.CustomUpdate();
        }

        public void Deactivate()
        {
            _selector.Refresh();
            PrevDeselectAll();
            DeselectAll();
        }

        private void DeselectAll()
        {
            foreach (var skill in _skills)
                skill.Deselect();
        }

        private void OnSelect(int selectedId)
        {
            DeselectAll();
            // selectedId is a list index, not a skill id, and must be below the list's Count.
            _skills[selectedId].Select();
        }

        private void OnClick(int selectedId)
        {
            // The index is turned into a SkillId here. A locked skill returns early, so clicking
            // it clears nothing and fires no callback.
            var skillId = _skills[selectedId].SkillId;
            if (Singleton<SkillsDescription>.Instance.IsLocked(skillId))
                return;

            DeselectAll();
            PrevDeselectAll();
            _onClick?.Invoke(skillId);
        }
    }
}
