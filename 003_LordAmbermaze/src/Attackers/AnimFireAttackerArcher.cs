/*
 * Fires instant-hit arrows in a fixed set of serialized directions. For each direction it scans
 * the grid tile by tile to find where the arrow stops, and damages whatever stands there at once.
 * It then sends a pooled arrow tweening to that point purely as a visual, ending in a dust puff.
 * The scan fills two per-shot collections that the damage and arrow steps read, and both are
 * cleared before the next direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Physics;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class AnimFireAttackerArcher : MonoBehaviour, IAttacker
    {
        protected IAnimManager _animManager;
        protected IProjectileFactory _projectileFactory;
        [SerializeField] private EMoveDirection[] _fireDirections;
        protected IEnumerable<Vector2> _fireVectors;
        protected Transform _moveTransform;
        private IBattleManager _battleManager;
        private float _shotTime = 0.03f;
        private float _time = 0.1f;
        private int _distance;
        private List<DirectionData> _targetsData = new List<DirectionData>();
        private DamageDetails _damageDetails;

        protected SlotType[] arrowObstacles = new[]
        {
            SlotType.Wall, SlotType.DestructibleObject, SlotType.Obstacle, SlotType.Enemy, SlotType.Player
        };
        protected SlotType[] arrowTargets = new[]
        {
            SlotType.DestructibleObject, SlotType.Obstacle, SlotType.Enemy, SlotType.Player
        };
        private Dictionary<Vector2Int, DirectionData> _directionsData = new Dictionary<Vector2Int, DirectionData>();
        private ProjectileType _projectileType = ProjectileType.red_arrow;

        private void Awake()
        {
            // Select is deferred, so the directions are converted again each time _fireVectors is
            // enumerated.
            _fireVectors = _fireDirections.Select(direction => Utils.DirectionToVector(direction));
        }

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _moveTransform = moveTransform;
            _battleManager = battleManager;
            // One point of arrow damage with no group, passing this object's transform as the last
            // argument.
            _damageDetails = new DamageDetails(1, Group.None, DamageType.Arrow, null, null, transform);
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        /// <summary>
        /// Both parameters are unused. It fires in every configured direction, on the animation's
        /// callback when there is an anim manager, otherwise immediately.
        /// </summary>
        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            //основная атака
            if (_animManager != null)
                _animManager.Play(AnimTypes.attack, OnFire);
            else
                OnFire();
        }

        private void OnFire()
        {
            foreach (var fireVector in _fireVectors)
                AttackInDirection(fireVector); //выстрелить в каждом направлении        
        }

        /// <summary>
        /// Requires an anim manager, since it is not checked for null here.
        /// </summary>
        public void AnimAttackInDirection(Vector2 fireVector)
        {
            _animManager.Play(AnimTypes.attack, () => { AttackInDirection(fireVector); });
        }

        public void AttackInDirection(Vector2 fireVector)
        {
            // The order matters: GetTargets fills the collections that DoDamage and CreateArrow
            // read. Clearing afterwards is required because _directionsData.Add throws if the same
            // direction key is still present on the next shot.
            GetTargets(fireVector);
            DoDamage();
            CreateArrow(fireVector);
            _targetsData.Clear();
            _directionsData.Clear();
        }

        private void CreateArrow(Vector2 direction)
        {
            var projectileGO = ProjectilesManager.Instance.CreateProjectile(_projectileType, transform.position);
            var projectile = projectileGO.GetComponent<PooledProjectile>();
            projectileGO.GetComponent<ProjectileGraphic>().SetDirection(direction);

            Vector3 destinationPoint = GetDestinationPoint(direction);
            var distance = GetDistance(direction);
            // Flight time grows with the tile count: a stop 5 tiles away takes 0.03 × 5 = 0.15
            // seconds at constant speed. On arrival the projectile is finished and a dust puff
            // spawns at the stop point.
            projectileGO.transform.DOMove(destinationPoint, _shotTime * distance).SetEase(Ease.Linear).OnComplete(() =>
            {
                projectile.OnFinish();
                EffectsManager.Instance.CreateEffect(EffectType.dust_puff, destinationPoint);
            });
        }

        private Vector3 GetDestinationPoint(Vector2 direction)
        {
            if (_directionsData.TryGetValue(direction.ToVector2Int(), out var skillObject))
                return skillObject.Destination;
            // Only reached when no scan has recorded this direction.
            return Vector3.zero;
        }

        private int GetDistance(Vector2 direction)
        {
            if (_directionsData.TryGetValue(direction.ToVector2Int(), out var skillObject))
                return skillObject.Distance;
            return 0;
        }

        private void DoDamage()
        {
            foreach (DirectionData directionData in _targetsData)
            {
                IBattleCollider attacked = _battleManager.BattleGround.GetTileCharCollider(directionData.Destination);
                // A projectile sitting on the hit tile is collided as well, whether or not a
                // character is there.
                var projectileCollider = _battleManager.BattleGround.CheckComponent<ProjectileCollider>(directionData.Destination);
                projectileCollider?.Collide(null);
                if (attacked == null)
                    continue;
                attacked.Hit(_damageDetails);
            }
        }

        protected void GetTargets(Vector2 direction)
        {
            var targetPos = (Vector2)transform.position;
            // Walks outward one tile per step for at most 19 tiles, and radius == 19 forces a stop
            // on the last tile, so every call records an entry. For example, from (0,0) toward
            // (1,0) with an enemy at (4,0), steps 1 to 3 pass empty tiles and step 4 stores (4,0)
            // with distance 4 as both target and destination.
            for (int radius = 1; radius < 20; radius++)
            {
                targetPos += direction;
                var tileData = _battleManager.BattleGround.GetTileData(targetPos);
                var collider = _battleManager.BattleGround.GetTileCharCollider(targetPos);
                var projectileCollider = _battleManager.BattleGround.CheckComponent<ProjectileCollider>(targetPos);
                if (arrowTargets.Contains(tileData.slotType) || collider != null || projectileCollider != null ||
                    radius == 19)
                {
                    _targetsData.Add(new DirectionData(targetPos, radius));
                    _directionsData.Add(direction.ToVector2Int(), new DirectionData(targetPos, radius));
                    return;
                }

                // Obstacle types that are also targets are already handled above, so in practice a
                // Wall ends the flight here: the arrow stops but nothing is damaged.
                if (arrowObstacles.Contains(tileData.slotType) || radius == 19)
                {
                    _directionsData.Add(direction.ToVector2Int(), new DirectionData(targetPos, radius));
                    return;
                }
            }
        }

        /// <summary>
        /// An overridable hook that creates a projectile from the factory and lets it travel on its
        /// own, instead of using the instant scan.
        /// </summary>
        protected virtual void AttackDirection(Vector2 fireVector)
        {
            var projectileGO = _projectileFactory.CreateProjectile(fireVector);
            var projectile = projectileGO.GetComponent<IProjectile>();
            projectile.MakeMove();
        }
    }
}
