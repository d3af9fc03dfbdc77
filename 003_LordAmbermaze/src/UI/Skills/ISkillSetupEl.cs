using System.Collections.Generic;
using LordAmbermaze.Player.Skills;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    /// <summary>
    /// One skill card in the skill screens: its skill, selection marks, purchase and upgrade.
    /// </summary>
    public interface ISkillSetupEl
    {
        Skill Skill { get; }
        SkillType SkillType { get; }
        Transform transform { get; }

        void Init(Skill skill, GameObject skillButtonsObj);
        void Select();
        void Deselect();
        void PrevSelect(bool active);
        void CheckPrevSelected(IEnumerable<int> usedSkills);
        void CheckSprite();
        void SetSiblingIndex(int idx);
        bool IsUnlocked();
        bool IsAvailableToPurchase();
        void OnChange();
        void Buy();
        void BuyUpgrade();
        void OnClick();
        void OnUnClick();
    }
}
