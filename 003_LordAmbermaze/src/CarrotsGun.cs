/*
 * Turret that fires a carrot in a straight line along fireVector. PrepareCarrot spawns the
 * projectile and highlights the cells in its path; FireCarrot then scans the line, hits every
 * target on it and tweens the carrot to the stop point. Disarm returns the carrot to the pool
 * instead. Both FireCarrot and Disarm use the carrot stored by PrepareCarrot, so one of them must
 * follow each PrepareCarrot call. Highlights are keyed by this instance's ID and are removed on
 * fire, disarm, disable and death.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Physics;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Pool;
using LordAmbermaze.CellHighlight;

namespace LordAmbermaze
{
    public class CarrotsGun : MonoBehaviour, IHaveOnDeathEvent
    {
        [SerializeField]
        private Vector2 fireVector = Vector2.left;

        private BattleManager _battleManager;
        private DamageDetails _damageDetails;
        float _shotTime = 0.03f;
        List<DirectionData> _targetsData = new List<DirectionData>();
        GameObject _lastCarrot;
        /// <summary>
        /// Only walls stop the carrot's flight; anything else on the line is pierced.
        /// </summary>
        protected SlotType[] arrowObstacles = new SlotType[] { SlotType.Wall };
        /// <summary>
        /// Tile types counted as hits while the carrot passes through.
        /// </summary>
        protected SlotType[] arrowTargets = new SlotType[] { SlotType.DestructibleObject, SlotType.Enemy, SlotType.Obstacle, SlotType.Player };
        /// <summary>
        /// Stop point and step count per direction, filled by GetTargets and read by CreateArrow.
        /// </summary>
        Dictionary<Vector2Int, DirectionData> _directionsData = new Dictionary<Vector2Int, DirectionData>();

        private ProjectileType _projectileType = ProjectileType.carrot;
        private ICollection<Vector2> _highlighCells = new List<Vector2>();

        /// <summary>
        /// Tiles that end the red preview, stricter than arrowObstacles.
        /// </summary>
        protected SlotType[] obstacles = new SlotType[] { SlotType.Obstacle, SlotType.DestructibleObject, SlotType.Wall };

        private void OnDisable()
        {
            ClearCells();
        }

        private void Awake()
        {
            _battleManager = transform.GetComponentInParent<BattleManager>();
            // One damage point per target, sent as an enemy-group arrow hit.
            _damageDetails = new DamageDetails(1, Group.Enemy, DamageType.Arrow, null, null, transform, false);
        }

        public void PrepareCarrot()
        {
            _lastCarrot = Singleton<ProjectilesManager>.Instance.CreateProjectile(_projectileType, transform.position, null);
            // Faces the graphic along fireVector before it moves.
            _lastCarrot.GetComponent<ProjectileGraphic>().SetDirection(fireVector);

            HighlightCells();
        }

        public void FireCarrot()
        {
            ClearCells();
            // Must run first: DoDamage and CreateArrow both read the lists that GetTargets fills.
            GetTargets();
            DoDamage();
            CreateArrow(fireVector);

            // Emptied for the next shot; a leftover entry would make GetTargets skip recording the
            // new stop point.
            _targetsData.Clear();
            _directionsData.Clear();
        }

        public void Disarm()
        {
            ClearCells();
            var proj = _lastCarrot.GetComponent<PooledProjectile>();
            proj.OnFinish();
        }

        private void DoDamage()
        {
            foreach (DirectionData data in _targetsData)
            {
                var colliderTarget = _battleManager.BattleGround.GetTileCharCollider(data.Destination);
                // Lets projectiles standing on the line react even when no character is there.
                _battleManager.BattleGround.CheckComponent<ProjectileCollider>(data.Destination)?.Collide(null);
                if (colliderTarget == null)
                {
                    continue;
                }
                colliderTarget.Hit(_damageDetails);
            }
        }

        protected void GetTargets()
        {
            Vector2 dest = transform.position;
            // Scans at most 19 steps; step 19 always counts as a target and as the end.
            for (int n = 1; n < 20; n++)
            {
                dest += fireVector;
                var tile = _battleManager.BattleGround.GetTileData(dest);
                var collider = _battleManager.BattleGround.GetTileCharCollider(dest);
                var projectileCollider = _battleManager.BattleGround.CheckComponent<ProjectileCollider>(dest);
                // Targets do not stop the scan, so several can be hit in one shot.
                if (arrowTargets.Contains(tile.slotType) || collider != null || projectileCollider != null || n == 19)
                {
                    _targetsData.Add(new DirectionData(dest, n));
                }
                if (arrowObstacles.Contains(tile.slotType) || n == 19)
                {
                    if (_directionsData.ContainsKey(fireVector.ToVector2Int()))
                    {
                        break;
                    }
                    // Stop point sits 2.5 cells back from the wall, e.g. gun at x 10 firing left,
                    // wall at x 6 (n 4): destination x 8.5, distance 4.
                    _directionsData.Add(fireVector.ToVector2Int(), new DirectionData(dest - 2.5f * fireVector, n));
                    break;
                }
            }
        }

        private void HighlightCells()
        {
            CalcHighlightCells(fireVector);

            CellHighlightManager.Instance.SetCellsColor(GetInstanceID(), _highlighCells, CellHighlightType.Red);
        }

        protected void CalcHighlightCells(Vector2 direction)
        {
            _highlighCells.Clear();

            Vector2 dest = transform.position;
            // Adds cells until the first obstacle, excluding it; step 19 breaks first, so at most
            // 18 cells.
            for (int n = 1; n < 20; n++)
            {
                dest += direction;
                var tile = _battleManager.BattleGround.GetTileData(dest);
                if (obstacles.Contains(tile.slotType) || n == 19)
                {
                    break;
                }
                _highlighCells.Add(dest);
            }
        }

        public void OnDeathEvent()
        {
            ClearCells();
        }

        private void ClearCells()
        {
            // Tolerates a missing highlight manager instance.
            CellHighlightManager.Instance?.RemoveCellsColor(GetInstanceID());
        }

        private void CreateArrow(Vector2 direction)
        {
            var arrow = _lastCarrot.GetComponent<PooledProjectile>();

            Animator anim = _lastCarrot.GetComponentInChildren<Animator>();

            var point = GetDestinationPoint(direction);
            var steps = GetDistance(direction);

            anim.SetTrigger("attack");
            // Flight time grows with distance: 4 steps take 0.03 × 4 = 0.12 s, after which the
            // carrot hides.
            _lastCarrot.transform.DOMove(point, _shotTime * steps).SetEase(Ease.Linear).OnComplete(() =>
            {
                anim.SetTrigger("hide");
            });
        }

        private Vector3 GetDestinationPoint(Vector2 direction)
        {
            if (_directionsData.TryGetValue(direction.ToVector2Int(), out DirectionData data))
            {
                return data.Destination;
            }
            // Fallbacks when no stop point was recorded: origin and zero steps.
            return Vector3.zero;
        }

        private int GetDistance(Vector2 direction)
        {
            if (_directionsData.TryGetValue(direction.ToVector2Int(), out DirectionData data))
            {
                return data.Distance;
            }
            return 0;
        }
    }
}
