using System;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    /// <summary>
    /// A skill the hero can run from a slot: it is activated, updated every frame while it runs and
    /// told when its slot is clicked again.
    /// </summary>
    public interface ISkillAction
    {
        int Id { get; }
        SkillType SkillType { get; }
        void Init(Transform moveTransform);
        void Activate(Action deactivate, Action onSkillActivate);
        void MakeUpdate();
        void ClickDetected();
    }
}
