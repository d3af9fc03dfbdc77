namespace LordAmbermaze.Effects
{
    /// <summary>
    /// An effect that can be ended before its animation finishes.
    /// </summary>
    public interface IForceFinishEffect
    {
        void ForceFinish();
    }
}
