/*
 * A skill icon variant whose real sprite appears only once the skill is unlocked, and whose window
 * state is only None4 or None.
 */
using LordAmbermaze.Core;

namespace LordAmbermaze.UI.Skills
{
    public class SkillSetupEl3 : SkillSetupEl
    {
        protected override bool CouldShowSprite()
        {
            return IsUnlocked();
        }

        public override void OnChange()
        {
            var state = IsUnlocked() ? SkillWindowState.None4 : SkillWindowState.None;

            UpdateBorder();
            SetState(state);
        }
    }
}
