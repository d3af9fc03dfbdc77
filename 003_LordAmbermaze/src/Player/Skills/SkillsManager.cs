/*
 * Holds one Skill for each entry in the given SkillConfigs, rebuilt from scratch on every Init,
 * and answers lookups by id. Ownership questions go to the saved SkillsState rather than to the
 * list.
 */
using System.Collections.Generic;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.State;
using System.Linq;

namespace LordAmbermaze.Player.Skills
{
    public class SkillsManager : ISkillManager
    {
        public List<Skill> Skills { get; } = new List<Skill>();

        private SkillsState _skillsState;
        
        
        public void Init(SkillConfigs skillConfigs)
        {
            Skills.Clear();
            _skillsState = Storage.Instance.DataS.SkillsState;
            foreach (var skillConfig in skillConfigs.Configs)
                Skills.Add(new Skill(skillConfig));
        }
        
        public bool HaveSkill(int skillId)
        {
            return _skillsState.HaveSkill(skillId);
        }
        
        /// <summary>
        /// Returns null when no skill has the id.
        /// </summary>
        public Skill GetSkill(int skillId)
        {
            return Skills.FirstOrDefault(skill => skill.Id == skillId);
        }

        public void AddUpgrade(int skillId, int upgradeId)
        {
            GetSkill(skillId).AddUpgrade(upgradeId);
        }
        
        /// <summary>
        /// Grants the skill without payment through Obtain.
        /// </summary>
        public void AddSkill(int skillId)
        {
            GetSkill(skillId).Obtain();
        }
    }
}
