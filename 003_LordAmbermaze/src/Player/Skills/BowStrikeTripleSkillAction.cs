/*
 * Lets the player aim and fire a three-arrow bow volley on the battle grid. Activate blocks input,
 * faces the last animated direction and calls UpdateSkillArea; MakeUpdate then reads input each
 * frame to re-aim, fire or cancel. Each re-aim recomputes the landing cell and distance for every
 * arrow direction into _directionsData, colours the cells in between green and outlines any
 * character on a landing cell. Firing plays the bow animation, then tweens one pooled projectile
 * per direction to its stored landing cell, where it hits the collider found there at launch and
 * ends the skill through the deactivate callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using Enums = LordAmbermaze.Core.Enums;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class BowStrikeTripleSkillAction : MonoBehaviour, ISkillAction
    {
        /// <summary>
        /// When true, UseSkill skips the arrow-count check; TrySpendArrows is still called after
        /// the animation.
        /// </summary>
        [SerializeField]
        private bool tutor = false;
        /// <summary>
        /// Seconds of flight per grid cell; CreateProjectile multiplies it by the cell distance, so
        /// a 4-cell shot takes 0.2 s at the default.
        /// </summary>
        [SerializeField]
        private float _shotTime = 0.05f;
        [SerializeField]
        private Sprite _sprite;
        /// <summary>
        /// Slot types that stop an arrow; CalcHighlightCells ends each path on the first tile whose
        /// slotType is in this list.
        /// </summary>
        [SerializeField]
        protected SlotType[] arrowObstacles;
        /// <summary>
        /// Arrows required by UseSkill and spent once for the whole volley of three projectiles.
        /// </summary>
        private int _arrowsCost = 3;
        /// <summary>
        /// IsAvailable tests this: the BowStrikeTriple counter in PlayerState storage must differ
        /// from 0.
        /// </summary>
        private Condition _availableBaseCondition = new (StorageType.PlayerState, Enums.CommonCounters.BowStrikeTriple, 0f, comparators.not_equal);
        private IBattleGround _battleGround;
        private IBattleManager _battleManager;
        [SerializeField]
        private ProjectileType _projectileType;
        private IPlayerInput _playerInput;
        private IAnimManager _animManager;
        private IBlocker _blocker;
        private DamageDetails _damageDetails;
        /// <summary>
        /// Current facing and the centre arrow's direction; starts as right and is replaced in
        /// Activate by the last animated direction when that is non-zero.
        /// </summary>
        private Vector2Int _skillUseDirection = Vector2Int.right;
        /// <summary>
        /// Cells between the player and each landing cell, filled by CalcHighlightCells and handed
        /// to the highlight manager under instanceId.
        /// </summary>
        private ICollection<Vector2> _highlighCells = new List<Vector2>();
        /// <summary>
        /// Target materials whose outline was switched on, kept so ClearHighlight can switch them
        /// off again.
        /// </summary>
        private List<Material> _prevMaterials = new ();
        /// <summary>
        /// Landing cell and step count for each arrow direction; rebuilt on every UpdateSkillArea
        /// and read when the arrows are fired.
        /// </summary>
        private Dictionary<Vector2Int, DirectionData> _directionsData = new ();
        private Transform _transform;
        private bool _active;
        /// <summary>
        /// Set when the volley starts and cleared when a projectile lands; MakeUpdate ignores all
        /// input while it is set.
        /// </summary>
        private bool _skillUseAction;
        /// <summary>
        /// Deactivate callback passed to Activate; ForceDeactivate invokes it and Deactivate clears
        /// it.
        /// </summary>
        private Action _callback;
        private Action _onSkillActivate;
        public Sprite Sprite => _sprite;
        public int Id => 12;
        public SkillType SkillType => SkillType.Bow;
        private Vector2 AttackPosition => (Vector2)_transform.position + (Vector2)_skillUseDirection;
        private int instanceId;

        /// <summary>
        /// Must run before any other member is used: it takes the animation manager and input from
        /// children of moveTransform, and the battle ground, battle manager and blocker from its
        /// parents.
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

            // One point of ally arrow damage, shared by all three projectiles.
            _damageDetails = new DamageDetails(1f, Group.Ally, DamageType.Arrow, null, null, transform);
        }

        /// <summary>
        /// A click cancels aiming without invoking the deactivate callback.
        /// </summary>
        public void ClickDetected()
        {
            Deactivate();
        }

        /// <summary>
        /// Direction keys are checked in left, right, up, down priority, so at most one re-aim
        /// happens per frame. Fire and cancel are checked after that, in that order, so pressing
        /// both in one frame starts the volley and then drops the aiming state.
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
        /// Returns silently without enough arrows unless tutor is set. Arrows are spent and
        /// projectiles spawned only in the bow_fire completion callback, so _directionsData must
        /// still match the current aim at that point.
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
            _animManager.Play(AnimTypes.bow_fire, () =>
            {
                PlayerState.TrySpendArrows(_arrowsCost);
                foreach (Vector2Int direction in GetDirections())
                {
                    CreateProjectile(direction);
                }

                SoundManager.PlaySound(SoundType.player_bow_send);
                _animManager.SetParameter(AnimParam.bow, false);
                EventManager.TriggerEvent(EventList.SkillActivation);
            });
        }

        /// <summary>
        /// Returns the aimed direction and its two diagonal neighbours: facing right (1,0) gives
        /// (1,0), (1,1) and (1,-1); facing up (0,1) gives (0,1), (-1,1) and (1,1).
        /// </summary>
        private Vector2Int[] GetDirections()
        {
            if (Mathf.Abs(_skillUseDirection.x) > 0)
            {
                return new[]
                {
                    _skillUseDirection, _skillUseDirection + Vector2Int.up, _skillUseDirection + Vector2Int.down
                };
            }

            return new[]
            {
                _skillUseDirection, _skillUseDirection + Vector2Int.left, _skillUseDirection + Vector2Int.right
            };
        }

        /// <summary>
        /// Spawns the projectile at this object's position and tweens it linearly to the stored
        /// landing cell. The target collider is looked up here, at launch, so a character that
        /// moves onto or off the cell during the flight is not taken into account. Each projectile
        /// blocks Battle at launch and unblocks it on landing.
        /// </summary>
        private void CreateProjectile(Vector2Int direction)
        {
            var gameObject = Singleton<ProjectilesManager>.Instance.CreateProjectile(_projectileType, transform.position, null);
            var pooledProjectile = gameObject.GetComponent<PooledProjectile>();
            gameObject.GetComponent<ProjectileGraphic>().SetDirection(direction);
            var opponentCollider = GetAttackedCollider(direction);
            var destinationPoint = GetDestinationPoint(direction);
            int distance = GetDistance(direction);
            _blocker.Block(Blocks.Battle);
            gameObject.transform.DOMove(destinationPoint, _shotTime * distance).SetEase(Ease.Linear).OnComplete(() =>
            {
                _blocker.Unblock(Blocks.Battle);
                DoDamage(opponentCollider);
                pooledProjectile.OnFinish();
                // Every landing calls ForceDeactivate and clears _skillUseAction; the first
                // landing invokes and clears the callback, and later landings only repeat
                // Deactivate.
                ForceDeactivate();
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.dust_puff, destinationPoint);
                _skillUseAction = false;
            });
        }

        /// <summary>
        /// When the landing cell had no collider, the arrow lands without dealing damage.
        /// </summary>
        private void DoDamage(IBattleCollider attackedCollider)
        {
            attackedCollider?.Hit(_damageDetails);
        }

        private IBattleCollider GetAttackedCollider(Vector2Int direction)
        {
            var destinationPoint = GetDestinationPoint(direction);
            
            return _battleManager.BattleGround.GetTileCharCollider(destinationPoint);
        }

        /// <summary>
        /// Returns Vector3.zero when no data exists for direction, that is when UpdateSkillArea has
        /// not run for the current aim.
        /// </summary>
        private Vector3 GetDestinationPoint(Vector2Int direction)
        {
            if (_directionsData.TryGetValue(direction, out DirectionData data))
            {
                return data.Destination;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Distance in cells; 0 when no data exists, which makes the tween finish at once.
        /// </summary>
        private int GetDistance(Vector2Int direction)
        {
            if (_directionsData.TryGetValue(direction, out DirectionData data))
            {
                return data.Distance;
            }

            return 0;
        }
        
        /// <summary>
        /// Re-aims: updates the animator's x and y parameters and facing, then recomputes paths and
        /// highlights.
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
        /// Removes old cell colours, outlines and path data before recalculating; _directionsData
        /// has to be cleared first because CalcHighlightCells uses Dictionary.Add, which throws on
        /// a duplicate key.
        /// </summary>
        private void UpdateSkillArea()
        {
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
            
            ClearHighlight();
            _directionsData.Clear();
            foreach (Vector2Int direction in GetDirections())
            {
                CalcHighlightCells(direction);
                UpdateHighlight(direction);
            }
            
            SingletonOne<CellHighlightManager>.Instance.SetCellsColor(instanceId, _highlighCells, CellHighlightType.Green);
        }

        /// <summary>
        /// Outlines a character on the landing cell. Starting from the collider's parent it looks
        /// for an AnimationManager, else an Animator, then a SpriteRenderer on that object or its
        /// children, and sets _OutlineAlpha to 1 when the material has it. Without either animation
        /// component it does nothing.
        /// </summary>
        private void UpdateHighlight(Vector2Int direction)
        {
            Vector3 destinationPoint = GetDestinationPoint(direction);
            BattleCollider collider = _battleGround.CheckComponent<BattleCollider>(destinationPoint);
            if (collider != null)
            {
                Transform parent = collider.transform.parent;
                var animationManager = parent.GetComponentInChildren<AnimationManager>();

                Transform animTransform = animationManager?.transform;
                if (animationManager == null)
                {
                    var animator = parent.GetComponentInChildren<Animator>();
                    if (animator == null)
                    {
                        return;
                    }

                    animTransform = animator.transform;
                }
                
                var renderer = animTransform.GetComponent<SpriteRenderer>();
                if (renderer == null)
                {
                    renderer = animTransform.GetComponentInChildren<SpriteRenderer>();
                }
                var material = renderer.material;

                if (material.HasFloat("_OutlineAlpha"))
                {
                    _prevMaterials.Add(material);
                    material.SetFloat("_OutlineAlpha", 1f);
                }
            }
        }

        /// <summary>
        /// Turns outlines off, skipping materials destroyed in the meantime, then empties both
        /// tracked lists.
        /// </summary>
        private void ClearHighlight()
        {
            foreach (Material material in _prevMaterials)
            {
                if (material != null && material.HasFloat("_OutlineAlpha"))
                {
                    material.SetFloat("_OutlineAlpha", 0f);
                }
            }

            _prevMaterials.Clear();
            _highlighCells.Clear();
        }

        /// <summary>
        /// Starts aiming: stores both callbacks, faces the last animated direction if there is one,
        /// raises the bow flag and blocks input until Deactivate.
        /// </summary>
        public void Activate(Action deactivate, Action onSkillActivate)
        {
            _onSkillActivate = onSkillActivate;
            
            if (_animManager.GetLastDirection != Vector2.zero)
            {
                _skillUseDirection = _animManager.GetLastDirection;
            }
            
            _animManager.SetParameter(AnimParam.y, (float)_skillUseDirection.y);
            _animManager.SetParameter(AnimParam.x, (float)_skillUseDirection.x);
            _callback = deactivate;
            _animManager.SetParameter(AnimParam.bow, true);
            _blocker.Block(Blocks.Input);
            _active = true;
            UpdateSkillArea();
        }

        /// <summary>
        /// Steps from this object's position one direction vector at a time, at most 19 steps. The
        /// first tile whose slot type is in arrowObstacles, or the 19th tile, is stored as the
        /// landing cell with its step count, and only the tiles before it are highlighted. From
        /// (0,0) along (1,1) with an obstacle at (3,3), cells (1,1) and (2,2) are highlighted and
        /// (3,3) is stored with distance 3.
        /// </summary>
        protected void CalcHighlightCells(Vector2Int direction)
        {
            var attackPosition = (Vector2)transform.position;
            for (int i = 1; i < 20; i++)
            {
                attackPosition +=  (Vector2)(direction);
                TileData tileData = _battleManager.BattleGround.GetTileData(attackPosition);
                
                if (arrowObstacles.Contains(tileData.slotType) || i == 19)
                {
                    _directionsData.Add(direction, new DirectionData(attackPosition, i));
                    return;
                }

                _highlighCells.Add(attackPosition);
            }
        }

        /// <summary>
        /// Does nothing while the GameObject is inactive; with false it removes this instance's
        /// highlighted cells.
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
        /// Runs when an arrow lands: notifies the owner through the stored callback, then resets
        /// the aiming state.
        /// </summary>
        private void ForceDeactivate()
        {
            _callback?.Invoke();
            Deactivate();
        }

        /// <summary>
        /// Ends aiming: drops the callback, unblocks input, lowers the bow flag and removes cell
        /// colours and outlines.
        /// </summary>
        public void Deactivate()
        {
            _callback = null;
            _blocker.Unblock(Blocks.Input);
            _active = false;
            _animManager.SetParameter(AnimParam.bow, false);
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
            ClearHighlight();
        }
    }
}
