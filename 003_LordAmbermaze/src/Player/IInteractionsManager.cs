namespace LordAmbermaze.Player
{
    /// <summary>
    /// Marks the hero component that routes an interaction to the action for its type.
    /// </summary>
    public interface IInteractionsManager
    {
    }
}
