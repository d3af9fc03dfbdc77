namespace LordAmbermaze.Interactions
{
    /// <summary>
    /// An object that ignores the hero until a cutscene or puzzle releases it.
    /// </summary>
    public interface IBlocked
    {
        void UnBLock();
    }
}
