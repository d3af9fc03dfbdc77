using LordAmbermaze.Pools;
using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// A projectile that goes back to the pool it came from when its flight is over.
    /// </summary>
    public class PooledProjectile : MonoBehaviour, IPooledProjectile
    {
        private ProjectilePool _pool;

        public GameObject GetObj => gameObject;

        public void Init(ProjectilePool projectilePool)
        {
            _pool = projectilePool;
        }

        /// <summary>
        /// A projectile that never came from a pool is only hidden.
        /// </summary>
        public void OnFinish()
        {
            if (_pool != null)
                _pool.Free(this);
            else
                gameObject.SetActive(false);
        }
    }
}
