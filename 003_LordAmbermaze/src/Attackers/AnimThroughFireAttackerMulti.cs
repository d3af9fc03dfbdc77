/*
 * Fires arrows in several fixed directions at once. For each direction it scans tiles outward from
 * the attacker, damages what it finds, then tweens a pooled projectile to the cell where the scan
 * stopped. Init must run before Attack because it supplies the battle manager and the damage
 * details. OnFire calls GetTargets, DoDamage and CreateArrow for each vector in that order.
 * GetTargets fills two scratch collections that the other two read, and they are cleared after
 * each direction so the next scan starts empty.
 */
using WELSANIA.Core;

namespace LordAmbermaze.Attackers
{
    using System.Collections.Generic;
    using System.Linq;
    using Projectiles;
    using Battle;
    using Player.Skills;
    using Physics;
    using Animations;
    using Core;
    using DG.Tweening;
    using Damage;
    using Effects;
    using Pools;
    using UnityEngine;

    public class AnimThroughFireAttackerMulti : MonoBehaviour, IAttacker
    {
        public int damageAmount = 1;

        protected IAnimManager _animManager;
        protected IProjectileFactory _projectileFactory;

        [SerializeField]
        private WELSANIA.Core.EMoveDirection[] _fireDirections;
        /// <summary>
        /// Built in Awake as a deferred LINQ query over _fireDirections, so it is re-evaluated each
        /// time OnFire enumerates it.
        /// </summary>
        protected IEnumerable<Vector2> _fireVectors;

        /// <summary>
        /// Seconds of arrow flight per tile: a stop 3 tiles away gives a 0.09 second tween.
        /// </summary>
        private float _shotTime = 0.03f;
        private float _time = 0.1f;

        protected Transform _moveTransform;
        private IBattleManager _battleManager;
        private int _distance;
        private DamageDetails _damageDetails;
        /// <summary>
        /// Cells where a scan stopped on something hittable; read by DoDamage and cleared after
        /// each direction.
        /// </summary>
        private List<DirectionData> _targetsData = new List<DirectionData>();
        protected SlotType[] arrowObstacles = { SlotType.Wall };

        protected SlotType[] arrowTargets =
        {
            SlotType.DestructibleObject,
            SlotType.Obstacle,
            SlotType.Enemy,
            SlotType.Player
        };

        /// <summary>
        /// Stop cell and step count for each direction, keyed by the integer direction; CreateArrow
        /// reads it to aim and time the tween.
        /// </summary>
        private Dictionary<Vector2Int, DirectionData> _directionsData =
            new Dictionary<Vector2Int, DirectionData>();

        private ProjectileType _projectileType = ProjectileType.red_arrow;

        private void Awake()
        {
            _fireVectors = _fireDirections.Select(direction => direction.DirectionToVector());
        }

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _moveTransform = moveTransform;
            _battleManager = battleManager;
            // Damage is built once here with Group.None and this component's transform, so a later
            // change to damageAmount only applies after Init runs again.
            _damageDetails = new DamageDetails(damageAmount, Group.None, DamageType.Arrow, null, null,
                this.transform, false);
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        /// <summary>
        /// The given direction and callback are not used here; the spread comes from _fireVectors.
        /// </summary>
        public virtual void Attack(Vector2 attackDirection, System.Action onAttackMoment = null)
        {
            if (_animManager != null)
            {
                // With an animator the shot waits for the attack animation's callback; otherwise
                // it fires at once.
                _animManager.Play(AnimTypes.attack, OnFire);
            }
            else
            {
                OnFire();
            }
        }

        private void OnFire()
        {
            SoundManager.PlaySound(SoundType.ArrowShootFlame);

            foreach (var fireVector in _fireVectors)
            {
                // GetTargets must fill the scratch data before DoDamage and CreateArrow read it.
                GetTargets(fireVector);
                DoDamage();
                CreateArrow(fireVector);
                _targetsData.Clear();
                _directionsData.Clear();
            }
        }

        private void CreateArrow(Vector2 direction)
        {
            GameObject projectile =
                ProjectilesManager.Instance.CreateProjectile(_projectileType, (Vector2) transform.position);
            PooledProjectile pooledProjectile =
                projectile.GetComponent<PooledProjectile>();
            var graphic = projectile.GetComponent<ProjectileGraphic>();
            graphic.SetDirection(direction);

            // The destination is wherever the scan stopped, including a wall cell, and the dust
            // puff appears there when the tween ends.
            Vector3 destinationPoint = GetDestinationPoint(direction);
            int distance = GetDistance(direction);
            projectile.transform
                .DOMove(destinationPoint, _shotTime * distance)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    pooledProjectile.OnFinish();
                    EffectsManager.Instance.CreateEffect(EffectType.dust_puff, destinationPoint);
                });
        }

        private Vector3 GetDestinationPoint(Vector2 direction)
        {
            if (_directionsData.TryGetValue(direction.ToVector2Int(), out DirectionData directionData))
            {
                return directionData.Destination;
            }

            return Vector3.zero;
        }

        private int GetDistance(Vector2 direction)
        {
            if (_directionsData.TryGetValue(direction.ToVector2Int(), out DirectionData directionData))
            {
                return directionData.Distance;
            }

            return 0;
        }

        /// <summary>
        /// Each recorded stop cell is looked up again: a ProjectileCollider there is triggered with
        /// no projectile, and any character collider takes the arrow damage.
        /// </summary>
        private void DoDamage()
        {
            foreach (var targetData in _targetsData)
            {
                IBattleCollider charCollider = _battleManager.BattleGround.GetTileCharCollider(targetData.Destination);
                ProjectileCollider projectileCollider =
                    _battleManager.BattleGround.CheckComponent<ProjectileCollider>(targetData.Destination);
                projectileCollider?.Collide(null);

                if (charCollider != null)
                {
                    charCollider.Hit(_damageDetails);
                }
            }
        }

        /// <summary>
        /// Steps one tile at a time for at most 19 steps. Example: from (0,0) heading (1,0) with an
        /// enemy at (2,0), step 2 records (2,0) with distance 2 as a target. With only a wall at
        /// (3,0), step 3 records the wall as the stop cell but adds no target.
        /// </summary>
        protected void GetTargets(Vector2 direction)
        {
            Vector2 destination = transform.position;
            for (int i = 1; i < 20; i++)
            {
                destination += direction;
                TileData tileData = _battleManager.BattleGround.GetTileData(destination);
                IBattleCollider charCollider = _battleManager.BattleGround.GetTileCharCollider(destination);
                ProjectileCollider projectileCollider =
                    _battleManager.BattleGround.CheckComponent<ProjectileCollider>(destination);
                // At step 19 the cell is recorded as a target whatever it holds, so each scan
                // leaves one entry in _directionsData.
                if (arrowTargets.Contains(tileData.slotType) || charCollider != null || projectileCollider != null ||
                    i==19)
                {
                    _targetsData.Add(new DirectionData(destination, i));
                    _directionsData.Add(direction.ToVector2Int(), new DirectionData(destination, i));
                    break;
                }

                if (arrowObstacles.Contains(tileData.slotType) || i == 19)
                {
                    _directionsData.Add(direction.ToVector2Int(), new DirectionData(destination, i));
                    break;
                }
            }
        }

        protected virtual void AttackDirection(Vector2 fireVector)
        {
            _projectileFactory.CreateProjectile(fireVector, default).GetComponent<IProjectile>().MakeMove();
        }
    }
}
