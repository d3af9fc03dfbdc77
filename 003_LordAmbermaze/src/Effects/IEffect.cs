using UnityEngine;

namespace LordAmbermaze.Effects
{
    public interface IEffect
    {
        /// <summary>
        /// A null material keeps the effect's own material.
        /// </summary>
        void Execute(Material material = null);
    }
}
