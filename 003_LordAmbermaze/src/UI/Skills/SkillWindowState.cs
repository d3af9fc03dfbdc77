namespace LordAmbermaze.UI.Skills
{
    /// <summary>
    /// What a skill card offers; SkillButton lists the states in which each button is shown.
    /// </summary>
    public enum SkillWindowState
    {
        None,
        Buy,
        Upgrade,
        UpgradeRemove,
        Look,
        None4
    }
}
