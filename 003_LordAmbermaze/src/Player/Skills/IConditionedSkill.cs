namespace LordAmbermaze.Player.Skills
{
    /// <summary>
    /// A skill action that can refuse activation in the current situation.
    /// </summary>
    public interface IConditionedSkill
    {
        bool IsPossibleActivate();
    }
}
