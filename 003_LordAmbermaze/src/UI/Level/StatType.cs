namespace LordAmbermaze.UI.Level
{
    /// <summary>
    /// The finish-screen stats; a StatOption in the level stat config is found by it.
    /// </summary>
    public enum StatType
    {
        Death,
        Kill,
        Treasure,
        Challenge,
        Puzzle,
        Danger,
        NoDamage
    }
}
