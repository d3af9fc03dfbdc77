namespace LordAmbermaze.Player.Skills
{
    /// <summary>
    /// Marks the hero component that reports which skills sit in the slots.
    /// </summary>
    public interface ISkillDetector
    {
    }
}
