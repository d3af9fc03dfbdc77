/*
 * Runs a four-direction bow attack that lets the player aim, previews the arrow's path on the
 * grid, and fires one projectile that hits the target tiles along that line. Activate blocks
 * movement, takes the last facing direction and computes the path. MakeUpdate is then polled to
 * re-aim, fire or cancel. Aiming fills _targetsData, _highlighCells, _destinationPoint and
 * _distance through CalcHighlightCells, and firing reads those same fields, so the path must be
 * current before UseSkill runs. Firing spends arrows, schedules each hit by its cell distance,
 * tweens the projectile to the end cell, and deactivates through the stored callback when it
 * lands.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using Enums = LordAmbermaze.Core.Enums;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.State;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class BowStrikeThroughSkillAction : MonoBehaviour, ISkillAction
    {
        /// <summary>
        /// The path loop runs steps 1 to 19, so an arrow covers at most 19 cells; step 19 is forced
        /// to be both a target and the end point.
        /// </summary>
        private const int MaxHitDistance = 20;

        /// <summary>
        /// When true, UseSkill skips the arrow-count check, but the fire callback still calls
        /// TrySpendArrows.
        /// </summary>
        [SerializeField]
        private bool tutor;
        [SerializeField]
        private Sprite _sprite;
        /// <summary>
        /// Seconds per cell. Flight time and each hit delay are this value times a cell distance,
        /// e.g. 0.05 × 8 cells = 0.4 s.
        /// </summary>
        [SerializeField]
        private float _shotTime = 0.05f;
        /// <summary>
        /// A cell of one of these types ends the path and becomes _destinationPoint; it is not
        /// added to the green highlight.
        /// </summary>
        [SerializeField]
        protected SlotType[] arrowObstacles;
        /// <summary>
        /// A cell of one of these types is recorded in _targetsData. A cell can match both lists,
        /// so a target that also blocks is still hit.
        /// </summary>
        [SerializeField]
        protected SlotType[] arrowTargets;
        [SerializeField]
        private ProjectileType _projectileType;

        private int _arrowsCost = 2;

        private Condition _availableBaseCondition = new Condition(StorageType.Player, Enums.CommonCounters.BowStrike);
        private IBattleGround _battleGround;
        private IBattleManager _battleManager;
        private IPlayerInput _playerInput;
        private IAnimManager _animManager;
        private Vector2Int _skillUseDirection = Vector2Int.right;
        private IBlocker _blocker;
        private Transform _transform;
        private ActiveEffectsManager _activeEffectsManager;
        /// <summary>
        /// Cells to hit with their step distance, in increasing step order; cleared by
        /// UpdateSkillArea before each recalculation.
        /// </summary>
        private List<DirectionData> _targetsData = new List<DirectionData>();
        private Vector2 _destinationPoint;
        private bool _active;
        /// <summary>
        /// True from the fire animation until the projectile lands; MakeUpdate ignores all input
        /// meanwhile.
        /// </summary>
        private bool _skillUseAction;
        private Action _callback;
        private Action _onSkillActivate;
        /// <summary>
        /// Key under which this skill's cells are registered with CellHighlightManager.
        /// </summary>
        private int instanceId;
        private int _distance;
        private ICollection<Vector2> _highlighCells = new List<Vector2>();
        /// <summary>
        /// Materials outlined during aiming, kept so ClearHighlight can switch their outline off
        /// again.
        /// </summary>
        private List<Material> _prevMaterials = new List<Material>();

        public Sprite Sprite => _sprite;

        public int Id => 13;

        public SkillType SkillType => SkillType.Bow;

        private Vector2 AttackPosition => (Vector2)_transform.position + (Vector2)_skillUseDirection;

        /// <summary>
        /// Must run before Activate or MakeUpdate, since every other method uses the references
        /// resolved here from the moveTransform hierarchy.
        /// </summary>
        public void Init(Transform moveTransform)
        {
            _transform = moveTransform;
            instanceId = GetInstanceID();
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();
            _battleManager = moveTransform.GetComponentInParent<IBattleManager>();
            _blocker = moveTransform.GetComponentInParent<IBlocker>();
            _playerInput = moveTransform.GetComponentInChildren<IPlayerInput>();
            _activeEffectsManager = GameMaster.PlayerSystem.ActiveEffectsManager;
        }

        public void ClickDetected()
        {
            Deactivate();
        }

        /// <summary>
        /// Only one direction is applied per frame, with priority left, right, up, down. Aiming is
        /// handled before the fire check, so firing in the same frame uses the new direction.
        /// </summary>
        public void MakeUpdate()
        {
            if (!_active || _skillUseAction)
            {
                return;
            }

            if (_playerInput.Left)
            {
                SetSkillDirection(Vector2Int.left);
            }
            else if (_playerInput.Right)
            {
                SetSkillDirection(Vector2Int.right);
            }
            else if (_playerInput.Up)
            {
                SetSkillDirection(Vector2Int.up);
            }
            else if (_playerInput.Down)
            {
                SetSkillDirection(Vector2Int.down);
            }

            if (_playerInput.ActivateSkill)
            {
                UseSkill();
            }

            if (_playerInput.Back)
            {
                Deactivate();
            }
        }

        /// <summary>
        /// Returns silently when arrows are short, leaving the skill active for another try. The
        /// shot itself happens in the animation callback.
        /// </summary>
        private void UseSkill()
        {
            if (!tutor)
            {
                if (PlayerState.CurrentArrows < _arrowsCost)
                {
                    return;
                }
            }

            _onSkillActivate?.Invoke();
            _animManager.Turn(_skillUseDirection);
            _skillUseAction = true;
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, transform.position);
            _animManager.Play(AnimTypes.bow_fire, () =>
            {
                PlayerState.TrySpendArrows(_arrowsCost);
                var projectile = Singleton<ProjectilesManager>.Instance.CreateProjectile(_projectileType, transform.position);
                var pooledProjectile = projectile.GetComponent<PooledProjectile>();
                var graphic = projectile.GetComponent<ProjectileGraphic>();
                graphic.SetDirection(_skillUseDirection);
                // Blocks all input while the arrow flies; released only in the tween's OnComplete.
                _blocker.Block(Blocks.All);
                GetAttackedColliders();
                DoDelayedDamage();
                var reward = new Reward(StorageType.Player, "P::arrows_shot");
                reward.Claim();
                // Linear easing over _shotTime per cell makes the projectile reach each cell
                // roughly when that cell's delayed hit fires.
                projectile.transform.DOMove(_destinationPoint, _shotTime * _distance).SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        // The projectile is returned before ForceDeactivate, and _skillUseAction
                        // is reset last so input stays ignored until cleanup is done.
                        _blocker.Unblock(Blocks.All);
                        pooledProjectile.OnFinish();
                        ForceDeactivate();
                        SoundManager.PlaySound(SoundType.UI_8bit_Single_Impact_Basic_01);
                        Singleton<EffectsManager>.Instance.CreateEffect(EffectType.dust_puff, _destinationPoint);
                        _skillUseAction = false;
                    });
                _animManager.SetParameter(AnimParam.bow, false);
                EventManager.TriggerEvent(EventList.SkillActivation);
            });
        }

        /// <summary>
        /// Builds one entry per distinct collider, then schedules each hit at _shotTime times its
        /// distance. HashSet.Add keeps the first entry, and targets are in step order, so a
        /// character spanning several cells on the line is hit once at its nearest distance.
        /// </summary>
        private void DoDelayedDamage()
        {
            var colliders = new HashSet<ColliderData>();
            foreach (var data in _targetsData)
            {
                var targetCollider = _battleManager.BattleGround.GetTileCharCollider(data.Destination);
                colliders.Add(new ColliderData(targetCollider, data.Distance));
            }
            var damage = CalcDamage();
            foreach (var data in colliders)
            {
                // Each iteration captures its own data, and all delayed hits share the single
                // damage value computed above.
                Utils.SetTimeOut(() => { data.collider?.Hit(damage); }, _shotTime * data.distance);
            }
            // Counted right away, before any delayed hit lands, by asking each collider whether
            // this damage would hurt and kill it. The reward needs at least 4 such kills.
            var killCount = colliders
                .Where(data => data != null && data.collider != null)
                .Where(
                    data => data.collider.HitWilDoDamage(damage)
                            &&
                            data.collider.HitWillkill(damage)
                )
                .Count();
            if (killCount > 3)
            {
                var reward = new Reward(StorageType.Player, "kill_many_with_arrow_shot");
                reward.Claim();
            }
        }

        /// <summary>
        /// Multiplier starts at 1, adds the BowDamage sum when positive, and adds a flat 2 when any
        /// ArrowCrit sum is positive. For example, BowDamage 0.5 with a crit gives 1 + 0.5 + 2 =
        /// 3.5.
        /// </summary>
        private DamageDetails CalcDamage()
        {
            float multiplier = 1f;
            float bowDamageEffect = _activeEffectsManager.UseSumEffect(ActiveEffectType.BowDamage);
            if (bowDamageEffect > 0)
            {
                multiplier += bowDamageEffect;
            }
            float arrowCriticalShot = _activeEffectsManager.UseSumEffect(ActiveEffectType.ArrowCrit);
            if (arrowCriticalShot > 0)
            {
                EventManager.TriggerEvent(EventList.Spy);
                multiplier += 2;
            }
            var damage = new DamageDetails(multiplier, Group.Ally, DamageType.Arrow, default, default, transform);
            return damage;
        }

        /// <summary>
        /// Hits all given colliders at once with one damage value, with no per-distance delay.
        /// </summary>
        private void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            var damage = CalcDamage();
            foreach (var collider in attackedColliders)
            {
                collider?.Hit(damage);
            }
        }

        /// <summary>
        /// Lazy mapping from target cells to colliders; empty cells yield null.
        /// </summary>
        private IEnumerable<IBattleCollider> GetAttackedColliders()
        {
            return _targetsData.Select((data) =>
            {
                return _battleManager.BattleGround.GetTileCharCollider(data.Destination);
            });
        }

        /// <summary>
        /// Updates the facing animation parameters and recomputes the path and highlights for the
        /// new direction.
        /// </summary>
        private void SetSkillDirection(Vector2Int direction)
        {
            _skillUseDirection = direction;
            _animManager.SetParameter(AnimParam.y, _skillUseDirection.y);
            _animManager.SetParameter(AnimParam.x, _skillUseDirection.x);
            _animManager.Turn(_skillUseDirection);
            UpdateSkillArea();
        }

        /// <summary>
        /// Order matters: targets are cleared before the path is recalculated, the green cells are
        /// replaced under instanceId, and the old outlines are removed before the new targets are
        /// outlined.
        /// </summary>
        private void UpdateSkillArea() {
            _targetsData.Clear();
            CalcHighlightCells(_skillUseDirection);
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
            SingletonOne<CellHighlightManager>.Instance.SetCellsColor(instanceId, _highlighCells, CellHighlightType.Green);
            ClearHighlight();
            foreach (var data in _targetsData)
            {
                UpdateHighlight(data.Destination);
            }
        }

        /// <summary>
        /// Finds the target's graphics by looking under the collider's parent for an
        /// AnimationManager, then for an Animator; it gives up if neither exists. It then takes the
        /// SpriteRenderer there or in its children and turns on the outline if the shader exposes
        /// _OutlineAlpha.
        /// </summary>
        private void UpdateHighlight(Vector2 destinationPoint)
        {
            var collider = _battleGround.CheckComponent<BattleColliders.BattleCollider>(destinationPoint);
            if (collider != null)
            {
                var possibleGraphics = collider.transform.parent;
                var animManager = possibleGraphics.GetComponentInChildren<AnimationManager>();
                Transform graphics = animManager?.transform;
                if (animManager == null)
                {
                    var animator = possibleGraphics.GetComponentInChildren<Animator>();
                    if (animator == null)
                    {
                        return;
                    }
                    graphics = animator.transform;
                }
                var sprite = graphics.GetComponent<SpriteRenderer>();
                if (sprite == null)
                {
                    sprite = graphics.GetComponentInChildren<SpriteRenderer>();
                }
                var material = sprite.material;
                _prevMaterials.Add(material);
                if (material.HasFloat("_OutlineAlpha"))
                {
                    material.SetFloat("_OutlineAlpha", 1);
                }
            }
        }

        /// <summary>
        /// The null check skips materials whose targets were destroyed since they were outlined.
        /// </summary>
        private void ClearHighlight()
        {
            foreach (var material in _prevMaterials)
            {
                if (material != null && material.HasFloat("_OutlineAlpha"))
                {
                    material.SetFloat("_OutlineAlpha", 0);
                }
            }
            _prevMaterials.Clear();
        }

        /// <summary>
        /// If the animator's last direction is zero, the previous _skillUseDirection is kept
        /// (initially right). The callback passed here is invoked only when a shot completes.
        /// </summary>
        public void Activate(Action deactivate, Action onSkillActivate)
        {
            _onSkillActivate = onSkillActivate;
            if (_animManager.GetLastDirection != Vector2.zero)
            {
                _skillUseDirection = _animManager.GetLastDirection;
            }
            _callback = deactivate;
            _animManager.SetParameter(AnimParam.y, _skillUseDirection.y);
            _animManager.SetParameter(AnimParam.x, _skillUseDirection.x);
            _animManager.SetParameter(AnimParam.bow, true);
            _blocker.Block(Blocks.Movement);
            _active = true;
            UpdateSkillArea();
        }

        /// <summary>
        /// Walks cell by cell from this object's position. Example: targets at steps 2 and 5 and an
        /// obstacle at step 5 give targets at 2 and 5, green cells at steps 1 to 4, and an end
        /// point at step 5 with _distance 5.
        /// </summary>
        protected void CalcHighlightCells(Vector2 direction)
        {
            _highlighCells.Clear();
            var currentPoint = (Vector2)transform.position;
            for (int step = 1; step < MaxHitDistance; step++)
            {
                currentPoint += direction;
                var currentTile = _battleManager.BattleGround.GetTileData(currentPoint);
                if ((arrowTargets.Contains(currentTile.slotType) || step == MaxHitDistance - 1))
                {
                    _targetsData.Add(new DirectionData(currentPoint, step));
                }
                if (arrowObstacles.Contains(currentTile.slotType) || step == MaxHitDistance - 1)
                {
                    _destinationPoint = currentPoint;
                    _distance = step;
                    break;
                }
                else
                {
                    _highlighCells.Add(currentPoint);
                }
            }
        }

        /// <summary>
        /// Does nothing while the GameObject is inactive. The removal uses GetInstanceID(), the
        /// same value Init stored in instanceId.
        /// </summary>
        private void SetHighlight(bool active)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (active)
            {
                CalcHighlightCells(_skillUseDirection);
                SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
                SingletonOne<CellHighlightManager>.Instance.SetCellsColor(instanceId, _highlighCells, CellHighlightType.Green);
            }
            else
            {
                SingletonOne<CellHighlightManager>.Instance.RemoveHighlightCells(GetInstanceID());
            }
        }

        private void OnDisable()
        {
            SetHighlight(false);
        }

        public void OnDeathEvent()
        {
            SetHighlight(false);
        }

        public bool IsAvailable()
        {
            return _availableBaseCondition.Test();
        }

        /// <summary>
        /// Calls the callback before Deactivate because Deactivate clears _callback. Cancelling
        /// through Back or ClickDetected skips the callback.
        /// </summary>
        private void ForceDeactivate()
        {
            _callback?.Invoke();
            Deactivate();
        }

        /// <summary>
        /// Releases only the movement block. The full block taken at fire time is released by the
        /// projectile's OnComplete.
        /// </summary>
        public void Deactivate()
        {
            _callback = null;
            _blocker.Unblock(Blocks.Movement);
            _active = false;
            _animManager.SetParameter(AnimParam.bow, false);
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
            ClearHighlight();
        }

        /// <summary>
        /// Equality and hashing use the BattleTransform instance id and ignore distance. All null
        /// colliders compare equal, so empty target cells collapse into a single entry.
        /// </summary>
        private class ColliderData
        {
            public IBattleCollider collider;
            public int distance;

            public ColliderData(IBattleCollider collider, int distance)
            {
                this.collider = collider;
                this.distance = distance;
            }

            public override bool Equals(object obj)
            {
                var other = obj as ColliderData;
                if (other == null)
                {
                    return false;
                }
                if (collider == null || other.collider == null)
                {
                    return collider == other.collider;
                }
                return collider.BattleTransform.GetInstanceID() == other.collider.BattleTransform.GetInstanceID();
            }

            public override int GetHashCode()
            {
                if (collider == null)
                {
                    return 0;
                }
                if (collider.BattleTransform == null)
                {
                    return 0;
                }
                return collider.BattleTransform.GetInstanceID();
            }
        }
    }

    /// <summary>
    /// A grid cell the arrow reaches, with its step count from the shooter.
    /// </summary>
    public class DirectionData
    {
        public Vector2 Destination;
        public int Distance;

        public DirectionData(Vector2 destination, int distance)
        {
            Destination = destination;
            Distance = distance;
        }
    }
}
