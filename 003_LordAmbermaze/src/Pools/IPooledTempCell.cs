using LordAmbermaze.Pools;
using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    public interface IPooledTempCell
    {
        GameObject GetObj { get; }
        void Init(TempCellsPool tempCellsPool);
        /// <summary>
        /// Resets the tile before the pool hands it out again.
        /// </summary>
        void RefreshCell();
    }
}
