namespace LordAmbermaze.Level
{
    /// <summary>
    /// The level a comics scene leads to: biome and level number.
    /// </summary>
    public enum NextLevelType
    {
        B0L2,
        B1L0,
        B1L1,
        B2L0,
        B2L1,
        B3L0
    }
}
