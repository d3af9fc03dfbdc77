/*
 * Lets code move a projectile and wake it when activated.
 */
namespace LordAmbermaze.Projectiles
{
    public interface IProjectile
    {
        void MakeMove();
        void OnActivated();
    }
}
