using System;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    /// <summary>
    /// Runs the hero's skill actions: slot presses start them, and the active one is updated every
    /// frame.
    /// </summary>
    public interface ISkillActionsManager
    {
        void Init(Transform moveTransform, IPlayerInput playerInput);
        void CustomUpdate();
        void ActivateSkill(int skillId, Action callback);
        void TryActivateSlot(string slotButton, Action callback);
        void SlotClickDetected(string pressedButton);
    }
}
