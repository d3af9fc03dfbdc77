/*
 * Answers whether a skill id is equipped by asking the saved slot state in Storage.
 */
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class SkillDetector : MonoBehaviour, ISkillDetector
    {
        public bool IsSkillEquipped(int skillId)
        {
            return Storage.Instance.DataS.SlotsState.IsSkillEquipped(skillId);
        }
    }
}
