namespace LordAmbermaze.Player.Skills
{
    /// <summary>
    /// The hero's input in the current frame, as read by the running skill action.
    /// </summary>
    public interface IPlayerInput
    {
        bool Left { get; }
        bool Right { get; }
        bool Up { get; }
        bool Down { get; }
        bool ActivateSkill { get; }
        bool Back { get; }
    }
}
