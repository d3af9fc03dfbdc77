namespace LordAmbermaze.Player
{
    /// <summary>
    /// Shapes of the hero's melee attack.
    /// </summary>
    public enum PlayerAttackType
    {
        Simple,
        Long,
        Wide,
        Circular
    }
}
