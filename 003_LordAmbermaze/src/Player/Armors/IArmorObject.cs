namespace LordAmbermaze.Player.Armors
{
    /// <summary>
    /// Marks a world pickup holding one armor piece.
    /// </summary>
    public interface IArmorObject
    {
    }
}
