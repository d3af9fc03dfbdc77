/*
 * Reusable effect: exposes its GameObject and receives its owning pool.
 */
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public interface IPooledEffect : IEffect
    {
        GameObject GetObj { get; }
        void Init(IEffectPool effectPool);
    }
}
