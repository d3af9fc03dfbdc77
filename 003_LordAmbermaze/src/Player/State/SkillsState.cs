/*
 * A serializable record of the skill ids the player owns and of their upgrades. Buying the same id
 * twice leaves a single entry, because the set ignores duplicates.
 */
using System;
using System.Collections.Generic;

namespace LordAmbermaze.Player.State
{
    [Serializable]
    public class SkillsState
    {
        public HashSet<int> AvailableSkills = new HashSet<int>();
        public UpgradesState UpgradesState = new UpgradesState();

        public bool HaveSkill(int skillId)
        {
            return AvailableSkills.Contains(skillId);
        }

        public void OnBought(int skillId)
        {
            AvailableSkills.Add(skillId);
        }
    }
}
