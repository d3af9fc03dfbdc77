namespace LordAmbermaze.UI.FinishStat.StatProviders
{
    /// <summary>
    /// Source of one finish-screen stat value.
    /// </summary>
    public interface IStatProvider
    {
        int Stat { get; }
    }
}
