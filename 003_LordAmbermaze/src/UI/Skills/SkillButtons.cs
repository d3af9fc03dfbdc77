/*
 * Shows only the skill buttons whose configured state list contains the current window state, and
 * hides the rest.
 */
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class SkillButtons : MonoBehaviour
    {
        [SerializeField] private SkillButton[] _skillButtons;

        public void DisableAll()
        {
            foreach (var skillButton in _skillButtons)
            {
                skillButton.SetActive(false);
            }
        }

        public void SetState(SkillWindowState buttonState)
        {
            foreach (var skillButton in _skillButtons)
            {
                // A button listed for both Buy and Look stays visible in either state. A button
                // with an empty list is hidden after every SetState.
                var active = skillButton.SkillButtonStates.Contains(buttonState);
                skillButton.GameObject.SetActive(active);
            }
        }
    }
}
