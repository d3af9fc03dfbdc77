namespace LordAmbermaze.Player.Skills
{
    /// <summary>
    /// The weapon the hero holds; it decides which skill types the slots may use.
    /// </summary>
    public enum Weapon
    {
        Sword
    }
}
