using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Physics;
using LordAmbermaze.Pools;
using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// Takes the shooter's projectiles from the pool, puts them on the shooter's cell (shifted by
    /// delta) under the battle ground, registers them in the battle and sends them along the
    /// fire vector.
    /// </summary>
    public class ProjectileFactory : MonoBehaviour, IProjectileFactory
    {
        [SerializeField] private ProjectileType _projectileType = ProjectileType.fireball;

        private IBattleManager _battleManager;
        private Transform _moveTransform;

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _battleManager = battleManager;
            _moveTransform = moveTransform;
        }

        /// <summary>
        /// Null when the pool has no projectiles of this type.
        /// </summary>
        public GameObject CreateProjectile(Vector2 fireVector, Vector2 delta = default)
        {
            Vector2 pos = (Vector2)_moveTransform.position + delta;
            GameObject obj = ProjectilesManager.Instance.CreateProjectile(_projectileType, pos, _battleManager.BattleGround.BattleTransform);
            if (obj == null) return null;

            // Init of the monster sets its move behaviour back to its own direction, so the fire
            // vector is given after registering.
            _battleManager.Register(obj.GetComponent<IMonster>());
            obj.GetComponentInChildren<IMoveBehaviour>()?.SetDirection(fireVector);
            obj.GetComponent<ProjectileGraphic>()?.SetDirection(fireVector);
            obj.GetComponentInChildren<ProjectileCollider>()?.Init(obj.transform);
            return obj;
        }
    }
}
