namespace LordAmbermaze.UI.Skills
{
    /// <summary>
    /// A skill description panel that SkillWindow shows only in its own states.
    /// </summary>
    public interface ISkillWindow
    {
        void SetActive(bool active);
    }
}
