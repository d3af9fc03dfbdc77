namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// Told each time its projectile is taken from the pool.
    /// </summary>
    public interface IActivatedProjectile
    {
        void OnActivated();
    }
}
