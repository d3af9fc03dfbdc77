namespace LordAmbermaze.Player
{
    /// <summary>
    /// Marks the component that shows the hero's attack buffs on the sprite.
    /// </summary>
    public interface IPlayerAttackEffect
    {
    }
}
