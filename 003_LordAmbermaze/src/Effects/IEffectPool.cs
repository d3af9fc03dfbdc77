/*
 * Lets a pooled effect hand itself back to its pool.
 */
namespace LordAmbermaze.Effects
{
    public interface IEffectPool
    {
        void Free(IPooledEffect pooledEffect);
    }
}
