/*
 * Keeps one reusable pool of projectile objects for each projectile type and hands them out by
 * type. The singleton's Awake indexes the serialized pools by type and gives each pool a
 * back-reference to the manager, whose transform becomes the parent of every instantiated or freed
 * projectile. CreateProjectile takes a projectile from the matching pool, places it, optionally
 * reparents it and fires its activation hooks. Free deactivates a projectile, resets it and pushes
 * it back for reuse.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Pools
{

    [Serializable]
    public class ProjectilePool
    {
        public ProjectileType Type;
        public GameObject Obj;

        /// <summary>
        /// Last in, first out: the most recently freed projectile is the next one handed out.
        /// </summary>
        private Stack<IPooledProjectile> _availableProjectiles = new Stack<IPooledProjectile>();
        private ProjectilesManager _projectilesManager;

        public IPooledProjectile GetProjectile()
        {
            if(_availableProjectiles.Count > 0)
            {
                IPooledProjectile projectile = _availableProjectiles.Pop();
                projectile.GetObj.SetActive(true);
                return projectile;
            }

            // A new instance is instantiated only when the stack is empty; a reused one is
            // reactivated first.
            return CreateNewProjectile();
        }

        private IPooledProjectile CreateNewProjectile()
        {
            IPooledProjectile pooledComponent = GameObject.Instantiate(Obj, Vector3.zero, Quaternion.identity, _projectilesManager.transform).GetComponent<IPooledProjectile>();
            pooledComponent.Init(this);
            return pooledComponent;
        }

        /// <summary>
        /// Binds a projectile that this pool did not instantiate; it joins the stack only once it
        /// is passed to Free.
        /// </summary>
        public void RegisterProjectile(IPooledProjectile projectile) => projectile.Init(this);


        public void Free(IPooledProjectile pooledProjectile)
        {
            pooledProjectile.GetObj.SetActive(false);
            pooledProjectile.GetObj.transform.rotation = Quaternion.Euler(0, 0, 0);
            // Reparenting under the manager undoes any parent given to CreateProjectile.
            pooledProjectile.GetObj.transform.SetParent(_projectilesManager.transform);
            _availableProjectiles.Push(pooledProjectile);
        }

        public void Init(ProjectilesManager projectilesManager)
        {
            _projectilesManager = projectilesManager;
        }
    }

    public class ProjectilesManager : Singleton<ProjectilesManager>
    {
        [SerializeField]
        private ProjectilePool[] _projectiles;

        private Dictionary<ProjectileType, ProjectilePool> _projectilesPools;

        public override void Awake()
        {
            base.Awake();
            // ToDictionary throws if two serialized pools share the same Type.
            _projectilesPools = _projectiles.ToDictionary(projectile =>projectile.Type, projectile => projectile);
            foreach(var projectilePool in _projectiles)
            {
                projectilePool.Init(this);
            }
        }


        public GameObject CreateProjectile(ProjectileType projectileType, Vector2 pos, Transform parent = null)
        {
            if(_projectilesPools.TryGetValue(projectileType, out ProjectilePool projectilePool))
            {
                IPooledProjectile pooledProjectile = projectilePool.GetProjectile();
                GameObject obj = pooledProjectile.GetObj;
                obj.transform.position = pos;
                // Position is set before the optional reparent, and SetParent keeps world position
                // by default, so the object stays at pos. A component that implements IProjectile,
                // IActivatedProjectile or both then receives each matching OnActivated,
                // IProjectile first.
                if(parent != null) obj.transform.SetParent(parent);
                (pooledProjectile as IProjectile)?.OnActivated();
                (pooledProjectile as IActivatedProjectile)?.OnActivated();
                return obj;
            }

            // A type with no serialized pool gives null; RegisterProjectile likewise does nothing
            // for such a type.
            return null;
        }

        public void RegisterProjectile(ProjectileType projectileType, IPooledProjectile projectile)
        {
            if (_projectilesPools.TryGetValue(projectileType, out ProjectilePool projectilePool))
                projectilePool.RegisterProjectile(projectile);
        }
    } 
}
