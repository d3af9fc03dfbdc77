/*
 * Drives keyboard or gamepad navigation over one grid made of three skill lists. The sword list
 * forms column 0, the bow list column 1, and the common list fills the columns after that, three
 * per row. A RowListSelector tracks the cursor. Each move or activation deselects every element,
 * selects the one under the cursor and reports it through the onSelect callback. Use/Jump and the
 * alternate button report the element through onClick or onAltClick and remember its position, so
 * Restore can return to it. CheckPrevSelected marks the elements whose skills are already placed
 * in slots, using the saved slot state.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using WELSANIA.Core.Selector;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class SkillsSelector : ISelector
    {
        private List<ISkillSetupEl> _swordSkills;
        private List<ISkillSetupEl> _bowSkills;
        private List<ISkillSetupEl> _commonSkills;
        private readonly ITableSelector _selector;
        private readonly ITableSelectorInput _selectorInput;

        private Action<ISkillSetupEl> _onClick;
        private Action<ISkillSetupEl> _onAltClick;
        private Action<ISkillSetupEl> _onSelect;
        private Vector2Int _lastPos;

        public SkillsSelector(List<ISkillSetupEl> swordSkills, List<ISkillSetupEl> bowSkills, List<ISkillSetupEl> commonSkills, Action<ISkillSetupEl> onClick, Action<ISkillSetupEl> onAltClick, Action<ISkillSetupEl> onSelect)
        {
            _swordSkills = swordSkills;
            _bowSkills = bowSkills;
            _commonSkills = commonSkills;
            // The selector is sized from the list counts only here. UpdateLists swaps the lists
            // without resizing it, so replacement lists need the same counts for the cursor to
            // stay in range.
            _selector = new RowListSelector(swordSkills.Count + bowSkills.Count + commonSkills.Count, 5);
            _onClick = onClick;
            _onAltClick = onAltClick;
            _onSelect = onSelect;
        }

        public void CustomUpdate()
        {
            HandleInput();
        }

        private void HandleInput()
        {
            // Horizontal and vertical axes are checked separately, so a diagonal press moves once
            // along each in the same frame, playing the selection sound each time.
            if (ButtonWrap.IsAxisDown(Direction.Right))
            {
                OnSelect(EMoveDirection.Right);
            }
            else if (ButtonWrap.IsAxisDown(Direction.Left))
            {
                OnSelect(EMoveDirection.Left);
            }

            if (ButtonWrap.IsAxisDown(Direction.Up))
            {
                OnSelect(EMoveDirection.Up);
            }
            else if (ButtonWrap.IsAxisDown(Direction.Down))
            {
                OnSelect(EMoveDirection.Down);
            }

            if (ButtonWrap.GetButtonDown(CommonButtons.Use) || ButtonWrap.GetButtonDown(CommonButtons.Jump))
            {
                OnClick(_selector.SelectedXId, _selector.SelectedYId);
            }

            // The alternate action is Skill1 on keyboard and Skip on a gamepad.
            if (GamepadDetector.isKeyBoard() ? ButtonWrap.GetButtonDown(Buttons.Skill1) : ButtonWrap.GetButtonDown(Buttons.Skip))
            {
                OnAltClick(_selector.SelectedXId, _selector.SelectedYId);
            }
        }

        public void UpdateLists(List<ISkillSetupEl> swordSkills, List<ISkillSetupEl> bowSkills, List<ISkillSetupEl> commonSkills)
        {
            _swordSkills = swordSkills;
            _bowSkills = bowSkills;
            _commonSkills = commonSkills;
            CheckPrevSelected();
        }

        private void OnSelect(EMoveDirection direction)
        {
            SoundManager.PlaySound(SoundType.Misc_Selection);
            _selector.MoveDirection(direction);
            OnSelect(_selector.SelectedXId, _selector.SelectedYId);
        }

        private void OnSelect(int selectedX, int selectedY)
        {
            // Every element is deselected first, so only the one under the cursor stays
            // highlighted.
            DeselectAll();
            var skill = GetSkill(selectedX, selectedY);
            skill.Select();
            _onSelect?.Invoke(skill); 
        }

        private ISkillSetupEl GetSkill(int selectedX, int selectedY)
        {
            // Sword and bow columns are one element wide, so the row is the list index.
            if (selectedX == 0)
            {
                return _swordSkills[selectedY]; 
            }

            if (selectedX == 1)
            {
                return _bowSkills[selectedY]; 
            }
                
            // Common skills sit three to a row starting at column 2, so x 3, y 1 gives index (3 -
            // 2) + 1 * 3 = 4.
            int commonIndex = (selectedX - 2) + (selectedY * 3);
            return _commonSkills[commonIndex];
        }

        private void OnAltClick(int selectedX, int selectedY)
        {
            var skill = GetSkill(selectedX, selectedY);
            _lastPos = new Vector2Int(selectedX, selectedY);
            _onAltClick?.Invoke(skill);
        }

        private void OnClick(int selectedX, int selectedY)
        {
            var skill = GetSkill(selectedX, selectedY);
            _lastPos = new Vector2Int(selectedX, selectedY);
            _onClick?.Invoke(skill);
        }

        public void Restore()
        {
            // _lastPos is set only by a click or alternate click; before either, it is (0, 0), the
            // first sword element.
            OnSelect(_lastPos.x, _lastPos.y);
        }

        public void Activate()
        {
            _selector.Refresh();
            // Activation always highlights column 0, row 0, the first sword skill, not the last
            // clicked position.
            OnSelect(0, 0);
        }

        public void Deactivate()
        {
            DeselectAll();
        }

        public void OnPrevSelected(int prevSelectedSkillId)
        {
            DoToAllSkills((skill) =>
            {
                // Marks the element whose skill id matches and clears the mark on every other one.
                skill.PrevSelect(skill.Skill.Id == prevSelectedSkillId); 
            });
        }

        private void PrevDeselectAll()
        {
            DoToAllSkills((skill) =>
            {
                skill.PrevSelect(false); 
            });
        }

        private void DeselectAll()
        {
            DoToAllSkills((skill) =>
            {
                skill.Deselect(); 
            });
        }

        /// <summary>
        /// Visits sword, then bow, then common elements; a null action is skipped by the
        /// null-conditional call.
        /// </summary>
        private void DoToAllSkills(Action<ISkillSetupEl> action)
        {
            foreach (var swordSkill in _swordSkills)
            {
                action?.Invoke(swordSkill); 
            }

            foreach (var bowSkill in _bowSkills)
            {
                action?.Invoke(bowSkill); 
            }

            foreach (var commonSkill in _commonSkills)
            {
                action?.Invoke(commonSkill); 
            }
        }

        public void CheckPrevSelected()
        {
            // Old marks are cleared first. Then each element checks the stored list of skills in
            // use to decide whether to mark itself.
            PrevDeselectAll();
            var usedSkills = Storage.Instance.DataS.SlotsState.GetUsedSkills();
            DoToAllSkills((skill) =>
            {
                skill.CheckPrevSelected(usedSkills);
            });
        }
    }
}
