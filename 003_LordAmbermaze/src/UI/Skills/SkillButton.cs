/*
 * A serializable pairing of a button object with the skill window states in which that button
 * should appear.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    [Serializable]
    public class SkillButton
    {
        public GameObject GameObject;
        public SkillWindowState[] SkillButtonStates;

        public void SetActive(bool active)
        {
            GameObject.SetActive(active);
        }
    }
}
