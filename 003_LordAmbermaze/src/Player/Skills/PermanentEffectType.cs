namespace LordAmbermaze.Core.Enums
{
    /// <summary>
    /// Permanent skill bonuses, summed per type in the saved PermanentEffectsState.
    /// </summary>
    public enum PermanentEffectType
    {
        LightningChain,
        ShieldLength,
        TimeStopLength
    }
}
