/*
 * Binds one description panel to a set of window states. CheckState activates the panel when the
 * given state is in the set and deactivates it otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Player.Skills;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    internal class SkillWindowEl
    {
        private readonly HashSet<SkillWindowState> _states;
        private readonly ISkillWindow _skillWindow;

        public SkillWindowEl(SkillWindowState[] states, ISkillWindow skillWindow)
        {
            // Duplicate states in the array collapse into one entry of the set.
            _states = states.ToHashSet();
            _skillWindow = skillWindow;
        }

        private bool HaveState(SkillWindowState state)
        {
            return _states.Contains(state);
        }

        public void CheckState(SkillWindowState state)
        {
            _skillWindow.SetActive(HaveState(state));
        }
    }
}
