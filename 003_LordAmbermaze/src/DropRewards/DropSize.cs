namespace LordAmbermaze.DropRewards
{
    /// <summary>
    /// Which direction set a drop picks from: the eight neighbours, or the set given to
    /// DropsManager.SetCustomDirections.
    /// </summary>
    public enum DropSize
    {
        common,
        custom
    }
}
