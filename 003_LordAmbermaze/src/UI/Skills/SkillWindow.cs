/*
 * Owns the three description panels of one skill icon (buy, upgrade and plain view) and shows the
 * panel that matches the current SkillWindowState. SetDict pairs each panel with its states
 * through SkillWindowEl, so SetState activates one panel and deactivates the others. A state
 * outside every list hides all three panels. The last state is remembered, so clicks reach only
 * the buy or upgrade panel that is showing. Init must run before SetState, because the pairing
 * list is built there.
 */
using System.Collections.Generic;
using LordAmbermaze.Player.Skills;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class SkillWindow : MonoBehaviour
    {
        [SerializeField] private SkillBuyDescriptionWindow _skillBuyDescriptionWindow;

        [SerializeField] private SkillUpgradeDescriptionWindow _skillUpgradeDescriptionWindow;

        [SerializeField] private SkillDescriptionWindow _skillDescriptionWindow;
        private List<SkillWindowEl> _windowEls;

        private Skill _skill;

        private SkillWindowState lastState;

        private void SetDict()
        {
            // Upgrade and UpgradeRemove share one panel. A state found in none of these lists,
            // such as None or None4, hides all three panels.
            _windowEls = new List<SkillWindowEl>
            {
                new(new[] {SkillWindowState.Buy}, _skillBuyDescriptionWindow),
                new(new[] {SkillWindowState.Upgrade, SkillWindowState.UpgradeRemove}, _skillUpgradeDescriptionWindow),
                new(new[] {SkillWindowState.Look}, _skillDescriptionWindow)
            };
        }

        public void Init(Skill skill)
        {
            _skill = skill;

            _skillBuyDescriptionWindow.Init(skill);
            _skillUpgradeDescriptionWindow.Init(skill);
            _skillDescriptionWindow.Init(skill);

            // Built after the panels are initialized. SetState called before Init would iterate a
            // null list.
            SetDict();
        }

        public void SetSkill(Skill skill)
        {
            _skill = skill;
            _skillBuyDescriptionWindow.SetSkill(skill);
            _skillUpgradeDescriptionWindow.SetSkill(skill);
        }

        public void SetState(SkillWindowState state)
        {
            foreach (var el in _windowEls) el.CheckState(state);
            lastState = state;
            // After the panels are switched, the upgrade panel checks which upgrade is pending and
            // rebuilds its text only if that upgrade changed.
            _skillUpgradeDescriptionWindow.CheckUpgrade();
        }

        internal void OnUpdate()
        {
            // Called from the icon's sprite update; it re-colors the prices of the buy and upgrade
            // panels.
            _skillBuyDescriptionWindow.OnUpdate();
            _skillUpgradeDescriptionWindow.OnUpdate();
        }

        public void OnClick()
        {
            // The plain view panel has no click handling, so clicks in the Look or None state do
            // nothing.
            if (lastState == SkillWindowState.Buy)
                _skillBuyDescriptionWindow.OnClick();
            if (lastState == SkillWindowState.Upgrade || lastState == SkillWindowState.UpgradeRemove)
                _skillUpgradeDescriptionWindow.OnClick();
        }

        public void OnUnClick()
        {
            if (lastState == SkillWindowState.Buy)
                _skillBuyDescriptionWindow.OnUnClick();  
            if (lastState == SkillWindowState.Upgrade || lastState == SkillWindowState.UpgradeRemove)
                _skillUpgradeDescriptionWindow.OnUnClick();
        }
    }
}
