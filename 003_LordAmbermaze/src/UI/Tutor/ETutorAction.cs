namespace LordAmbermaze.UI.Tutor
{
    /// <summary>
    /// What the tutor hero does in one tutor step.
    /// </summary>
    public enum ETutorAction
    {
        PrepareSkillBomb,
        PrepareSkillKick,
        PrepareSkillBowStrike,
        PrepareWideAttack,
        PrepareSkillLighting,
        PrepareSkillArrowThrough,
        ActivateSkillShield,
        ActivateSkillAttackAround,
        ActivateSkillTimeWait
    }
}
