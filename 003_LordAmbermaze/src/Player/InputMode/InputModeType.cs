namespace LordAmbermaze.Player.InputMode
{
    /// <summary>
    /// Push fires once per press; Hold repeats while the direction is held.
    /// </summary>
    public enum InputModeType
    {
        Push,
        Hold
    }
}
