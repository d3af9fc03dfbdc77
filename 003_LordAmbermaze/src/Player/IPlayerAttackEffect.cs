namespace LordAmbermaze.Player
{
    /// <summary>
    /// Shows the hero's attack buffs on the sprite; UpdateEffect refreshes them.
    /// </summary>
    public interface IPlayerAttackEffect
    {
        void UpdateEffect();
    }
}
