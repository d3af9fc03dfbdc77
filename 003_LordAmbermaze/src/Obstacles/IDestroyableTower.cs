/*
 * A tower that can be asked to destroy itself through TryDestroy.
 */
namespace LordAmbermaze.Obstacles
{
    public interface IDestroyableTower
    {
        void TryDestroy();
    }
}
