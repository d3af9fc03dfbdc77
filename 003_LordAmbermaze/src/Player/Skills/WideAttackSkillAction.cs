/*
 * Sword skill that strikes a row of three cells in front of the player. Init must run first to
 * find the animation manager, blocker and input on the moved transform. Activate blocks chest
 * opening and skill selection, sets the wide animation flag and aims along the last facing
 * direction. While active, direction input re-aims the highlighted cells, and activate input plays
 * the attack animation, whose completion performs the hit and deactivates. Back input or
 * ClickDetected cancels through Deactivate.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using LordAmbermaze.Animations;
using System.Collections.Generic;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using WELSANIA.Core;
using System.Linq;
using System;
using LordAmbermaze.Core.Enums;

namespace LordAmbermaze.Player.Skills
{
    public class WideAttackSkillAction : MonoBehaviour, ISkillAction
    {
        /// <summary>
        /// When true, the onSkillActivate callback given to Activate is skipped on use.
        /// </summary>
        [SerializeField] private bool tutor = false;

        [SerializeField]
        private Sprite _sprite;
        public Sprite Sprite => _sprite;
        public int Id => 16;
        public SkillType SkillType => SkillType.Sword;
        public PlayerAttacker _playerAttacker;
        private IPlayerInput _playerInput;
        private IAnimManager _animManager;
        private IBlocker _blocker;
        private Condition _availableBaseCondition = new Condition(StorageType.Counters, CommonCounters.WideAttackSkill);
        private bool _active;
        /// <summary>
        /// True from the start of the attack animation until its completion callback, so MakeUpdate
        /// ignores input during the swing.
        /// </summary>
        private bool _skillUseAction;

        private Vector2Int _skillUseDirection = Vector2Int.right;
        private Action _callback;
        private Action _onSkillActivate;
        private Transform _moveTransform;
        private PermanentEffectsState _premanentEffectsState => Depot.Storage.Instance.DataS.PermanentEffectsState;

        public void Init(Transform moveTransform)
        {
            _moveTransform = moveTransform;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _blocker = moveTransform.GetComponentInParent<IBlocker>();
            _playerInput = moveTransform.GetComponentInChildren<IPlayerInput>();
        }

        public void ClickDetected()
        {
            Deactivate();
        }

        public void MakeUpdate()
        {
            if (!_active || _skillUseAction)
            {
                return;
            }

            // Directions are checked left, right, up, down, so only the first pressed one applies
            // per call.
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

        private void UseSkill()
        {
            if (!tutor)
            {
                _onSkillActivate?.Invoke();
            }

            _premanentEffectsState.GetEffect(PermanentEffectType.LightningChain);

            IEnumerable<Vector2> attackCells = GetAttackCellsByDirection(_skillUseDirection);

            _animManager.Turn(_skillUseDirection);
            _skillUseAction = true;
            // The cells are fixed before the animation starts. The hit lands in the completion
            // callback, which then clears the flag and deactivates.
            _animManager.Play(AnimTypeUtils.GetWideAttackAnimType(_skillUseDirection), () =>
            {
                _playerAttacker.Attack(attackCells);
                _callback?.Invoke();
                _skillUseAction = false;
                Deactivate();
            });
        }

        /// <summary>
        /// Offsets are relative to the player: the direction cell plus its two neighbours across
        /// it. For example, right gives (1,0), (1,1), (1,-1), and up gives (0,1), (-1,1), (1,1).
        /// </summary>
        private IEnumerable<Vector2> GetAttackCellsByDirection(Vector2 direction)
        {
            Vector2[] horizontalAttack = { Vector2.zero, Vector2.up, Vector2.down };
            Vector2[] verticalAttack = { Vector2.zero, Vector2.left, Vector2.right };

            return (Mathf.Abs(direction.x) > Mathf.Abs(direction.y) ? horizontalAttack : verticalAttack).Select(vector => vector + direction);
        }

        private void SetSkillDirection(Vector2Int direction)
        {
            _skillUseDirection = direction;
            _animManager.SetParameter(AnimParam.x, _skillUseDirection.x);
            _animManager.SetParameter(AnimParam.y, _skillUseDirection.y);
            _animManager.Turn(_skillUseDirection);
            UpdateSkillArea();
        }

        private void UpdateSkillArea()
        {
            int instanceId = GetInstanceId();
            CellHighlightManager.Instance.RemoveCellsColor(instanceId);
            // Old green cells are removed first, then the shifted ones are drawn at the player's
            // world position plus each offset.
            var cells = GetAttackCellsByDirection(_skillUseDirection).Select(cell => (Vector2)_moveTransform.transform.position + cell);
            CellHighlightManager.Instance.SetCellsColor(instanceId, cells, CellHighlightType.Green);
        }

        public void Activate(Action deactivate, Action onSkillActivate)
        {
            _animManager.SetParameter(AnimParam.wide, true);
            _skillUseDirection = _animManager.GetLastDirection;
            _onSkillActivate = onSkillActivate;
            _callback = deactivate;
            _blocker.Block(Blocks.ChestOpening);
            CommonBlocker.Block(CommonBlocks.SkillSelection);
            _active = true;
            // Applying the direction after marking the skill active shows the preview immediately.
            SetSkillDirection(_skillUseDirection);
        }

        public bool IsAvailable()
        {
            return _availableBaseCondition.Test();
        }

        private void ForceDeactivate()
        {
            _callback?.Invoke();
            Deactivate();
        }

        private int GetInstanceId()
        {
            // An identity-based hash that ignores any overridden GetHashCode, so adding and
            // removing highlights use the same key.
            return RuntimeHelpers.GetHashCode(this);
        }

        public void Deactivate()
        {
            _animManager.SetParameter(AnimParam.wide, false);
            _animManager.SetParameter(AnimParam.x, 0);
            _animManager.SetParameter(AnimParam.y, 0);
            // Cancelling through Back or ClickDetected drops the callback without invoking it.
            _callback = null;
            _blocker.Unblock(Blocks.ChestOpening);
            CommonBlocker.Unblock(CommonBlocks.SkillSelection);
            _active = false;
            CellHighlightManager.Instance.RemoveCellsColor(GetInstanceId());
        }

        private void OnDisable()
        {
            CellHighlightManager.Instance.RemoveCellsColor(GetInstanceId());
            // Highlights are always removed, but the two blocks are released only if the skill was
            // still active.
            if (_active)
            {
                _blocker.Unblock(Blocks.ChestOpening);
                CommonBlocker.Unblock(CommonBlocks.SkillSelection);
            }
        }
    }
}
