using System;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Player.InputMode;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// The hero's skill input. Each frame it reads the aim directions, the activate and back buttons
    /// through ButtonWrap, presses the skill slots whose buttons went down and updates the running
    /// skill action. Sits on the hero's root, whose children hold the skill actions.
    /// </summary>
    public class PlayerInput : MonoBehaviour, IPlayerInput
    {
        public bool Left { get; private set; }
        public bool Right { get; private set; }
        public bool Up { get; private set; }
        public bool Down { get; private set; }
        public bool ActivateSkill { get; private set; }
        public bool Back { get; private set; }

        /// <summary>
        /// Raised when a skill started from a slot has been used and the hero's move is spent.
        /// Skills that act at once (shield, time stop) and cancelled skills do not raise it.
        /// </summary>
        public event Action SkillUsed;

        /// <summary>
        /// Pause, windows, dialogs, pop-ups, cutscenes, camera blends and scripted moves hold the
        /// hero's input; the blocks the skills themselves take are not among them.
        /// </summary>
        private static readonly CommonBlocks[] WindowCommonBlocks =
        {
            CommonBlocks.Pause, CommonBlocks.CommonBlocker, CommonBlocks.Player, CommonBlocks.InGameInput, CommonBlocks.Main,
            CommonBlocks.ScriptedMove, CommonBlocks.Transition, CommonBlocks.SCREEN, CommonBlocks.Stop,
            CommonBlocks.ChangeActiveFloor, CommonBlocks.CatalogOpened, CommonBlocks.Tutor, CommonBlocks.Map,
            CommonBlocks.Cutscene, CommonBlocks.InputUI, CommonBlocks.CamBlend
        };
        private static readonly Blocks[] WindowBlocks =
        {
            Blocks.Dialog, Blocks.Info, Blocks.Cutscene, Blocks.MapClosed, Blocks.BoxOpened, Blocks.LetterOpened
        };

        private readonly InputModeState _inputMode = new InputModeState();
        private ISkillActionsManager _skillActionsManager;
        private IBattleManager _battleManager;
        private IBlocker _blocker;

        /// <summary>
        /// Set when a slot starts a skill; a further slot press then goes to the running skill
        /// (the same slot cancels it, another slot switches to its skill).
        /// </summary>
        private bool _skillSelected;
        private string _selectedButton;

        private void Start()
        {
            _battleManager = GetComponentInParent<IBattleManager>();
            _blocker = GetComponentInParent<IBlocker>();
            _skillActionsManager = GetComponentInChildren<ISkillActionsManager>();
            _skillActionsManager?.Init(transform, this);
        }

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinished);
        }

        private void Update()
        {
            if (IsBlocked())
            {
                Left = Right = Up = Down = ActivateSkill = Back = false;
                return;
            }

            ReadInputs();
            if (_skillActionsManager == null)
                return;

            if (Back)
                _skillSelected = false;
            if (!IsSkillInAction())
                PressSlots();
            _skillActionsManager.CustomUpdate();
        }

        private void ReadInputs()
        {
            float horizontal = ButtonWrap.GetAxisRaw(InputAxis.MoveHorizontal);
            float vertical = ButtonWrap.GetAxisRaw(InputAxis.MoveVertical);
            Left = _inputMode.HandleDirection(horizontal, false, EMoveDirection.Left);
            Right = _inputMode.HandleDirection(horizontal, true, EMoveDirection.Right);
            Up = _inputMode.HandleDirection(vertical, true, EMoveDirection.Up);
            Down = _inputMode.HandleDirection(vertical, false, EMoveDirection.Down);
            ActivateSkill = ButtonWrap.GetButtonDown(Buttons.SkillActivate);
            Back = ButtonWrap.GetButtonDown(CommonButtons.Back);
        }

        private void PressSlots()
        {
            foreach (var slot in GameMaster.PlayerSystem.SkillSlotsManager.SkillSlots)
            {
                if (!ButtonWrap.GetButtonDown(slot.Button))
                    continue;

                if (_skillSelected)
                {
                    _skillActionsManager.SlotClickDetected(slot.Button);
                    _skillSelected = slot.Button != _selectedButton;
                }
                else
                {
                    _skillActionsManager.TryActivateSlot(slot.Button, OnSkillUsed);
                    _skillSelected = true;
                }
                _selectedButton = slot.Button;
                return;
            }
        }

        private void OnSkillUsed()
        {
            _skillSelected = false;
            SkillUsed?.Invoke();
        }

        /// <summary>
        /// A move is resolved only after the hero has used it, so no skill is still aimed.
        /// </summary>
        private void OnTurnFinished()
        {
            _skillSelected = false;
        }

        /// <summary>
        /// Blocks the skills take while a shot or strike is under way.
        /// </summary>
        private bool IsSkillInAction()
        {
            return _blocker != null
                && (_blocker.IsBlocked(Blocks.Skill) || _blocker.IsBlocked(Blocks.All) || _blocker.IsBlocked(Blocks.Battle));
        }

        private bool IsBlocked()
        {
            return (_battleManager != null && _battleManager.IsTurnActive)
                || Array.Exists(WindowCommonBlocks, CommonBlocker.IsBlocked)
                || (_blocker != null && Array.Exists(WindowBlocks, _blocker.IsBlocked));
        }
    }
}
