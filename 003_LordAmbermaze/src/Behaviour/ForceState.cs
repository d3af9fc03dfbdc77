namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// An action a boss must take on its next move, ahead of its script.
    /// </summary>
    public enum ForceState
    {
        None,
        PrepareAroundAttack,
        ShowLava
    }
}
