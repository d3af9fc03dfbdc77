/*
 * A temporary cell with a single hook, OnActivated, called when it comes into use.
 */
namespace LordAmbermaze.Projectiles
{
    public interface ITempCell
    {
        void OnActivated();
    }
}
