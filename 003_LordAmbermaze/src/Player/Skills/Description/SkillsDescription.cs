/*
 * Inspector-filled lookup of skill sprites and types by skill id, plus a fixed table of five skill
 * slots. Each SkillDescription lazily builds an unlock Condition on a counter named from its id,
 * with target 1. A skill counts as locked while that condition fails, and locked skills show the
 * shared hidden sprite. Lookups scan SkillDescriptions for the first entry with a matching id.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;

namespace LordAmbermaze.Player.Skills.Description
{
    [Serializable]
    public class SkillDescription
    {
        public int SkillId;
        public SkillType SkillType;
        public Sprite Sprite;
        public string Description;

        private Condition _condition;

        /// <summary>
        /// Built on first access and cached, so repeated calls test the same Condition object; for
        /// example, id 7 uses counter Skill:lock:7.
        /// </summary>
        public Condition Condition => _condition ?? (_condition = new Condition(StorageType.Counters, string.Format("Skill:lock:{0}", SkillId), 1f));
    }

    public class SkillsDescription : Singleton<SkillsDescription>
    {
        [SerializeField]
        private Sprite _hiddenSkillSprite;
        public SkillDescription[] SkillDescriptions;

        public Sprite GetSkillSprite(int skillId)
        {
            if (!GetSkill(skillId).Condition.Test())
            {
                return _hiddenSkillSprite;
            }

            return GetSkill(skillId)?.Sprite;
        }

        public bool IsLocked(int skillId)
        {
           return !GetSkill(skillId).Condition.Test();
        }

        public SkillType GetSkillType(int skillId)
        {
            // An unknown id yields SkillType.None.
            return GetSkill(skillId)?.SkillType ?? SkillType.None;
        }

        private SkillDescription GetSkill(int skillId)
        {
            return SkillDescriptions.FirstOrDefault(skill => skill.SkillId == skillId);
        }

        /// <summary>
        /// Each entry maps a slot id to a display position, an allowed skill type and an input
        /// button. For example, slot 1 shows at position 5 and takes bow skills.
        /// </summary>
        public SlotDescription[] SlotDescriptions = new SlotDescription[]
        {
            new SlotDescription(0, 1, SkillType.Sword, Buttons.Skill1),
            new SlotDescription(1, 5, SkillType.Bow, Buttons.Skill5),
            new SlotDescription(2, 2, SkillType.Common, Buttons.Skill2),
            new SlotDescription(3, 3, SkillType.Common, Buttons.Skill3),
            new SlotDescription(4, 4, SkillType.Common, Buttons.Skill4)
        };

    }

    public class SlotDescription
    {
        public int SlotId;
        public int SlotPos;
        public SkillType SkillType;
        public string ButtonName;

        public SlotDescription(int slotId, int slotPos, SkillType skillType, string buttonName)
        {
            SlotId = slotId;
            SlotPos = slotPos;
            SkillType = skillType;
            ButtonName = buttonName;
        }
    }
}
