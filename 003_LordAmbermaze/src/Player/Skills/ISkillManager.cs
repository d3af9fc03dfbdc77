namespace LordAmbermaze.Player.Skills
{
    /// <summary>
    /// Marks the hero's skill registry, as held by the skill actions manager.
    /// </summary>
    public interface ISkillManager
    {
    }
}
