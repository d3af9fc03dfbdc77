namespace LordAmbermaze.Monsters.MoveBehaviour
{
    /// <summary>
    /// Resets a move pattern's choices, e.g. before a new jump is picked.
    /// </summary>
    public interface IRefresheable
    {
        void Refresh();
    }
}
