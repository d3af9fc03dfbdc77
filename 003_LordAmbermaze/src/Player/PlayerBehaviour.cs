using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Interactions;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using LordAmbermaze.Stats;
using UnityEngine;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// Moves the hero from the direction input: each press is one turn, a step where the tile
    /// checker allows it, a strike at a monster in the way or the use of a thing in the way, after
    /// which the battle manager runs the monsters' turn. A press against a wall only turns the
    /// hero. Presses made while a turn runs are kept and played once it is over.
    /// </summary>
    public class PlayerBehaviour : MonoBehaviour
    {
        protected IBlocker _blocker;

        private BattleManager _battleManager;
        private MainCharacter _character;
        private PlayerInput _playerInput;
        private IInteractionsManager _interactions;
        private Vector2 _savedDirection;

        protected ISkillActionsManager SkillActionsManager { get; private set; }

        private void Awake()
        {
            _character = GetComponent<MainCharacter>() ?? GetComponentInParent<MainCharacter>();
            _playerInput = GetComponent<PlayerInput>() ?? GetComponentInChildren<PlayerInput>();
            _interactions = GetComponentInChildren<IInteractionsManager>();
            SkillActionsManager = GetComponentInChildren<ISkillActionsManager>();
        }

        private void Start()
        {
            _battleManager = GetComponentInParent<BattleManager>();
            _blocker = _battleManager != null ? _battleManager.Blocker : GetComponentInParent<IBlocker>();
        }

        protected void OnEnable()
        {
            if (_playerInput != null)
            {
                _playerInput.SkillUsed += Wait;
            }
        }

        protected void OnDisable()
        {
            if (_playerInput != null)
            {
                _playerInput.SkillUsed -= Wait;
            }
        }

        private void Update()
        {
            if (_character == null || _character.IsDead || _character.TileChecker == null
                || _battleManager == null || _blocker == null)
            {
                return;
            }

            if (IsBlocked())
            {
                _savedDirection = Vector2.zero;
                return;
            }

            if (IsBusy())
            {
                SaveInputs();
                return;
            }

            Vector2 direction = ReadDirection();
            if (direction == Vector2.zero)
            {
                direction = _savedDirection;
            }
            _savedDirection = Vector2.zero;

            if (direction != Vector2.zero)
            {
                MakeAction(direction);
            }
        }

        /// <summary>
        /// The hero spends its turn standing.
        /// </summary>
        public void Wait()
        {
            if (_character == null || _character.IsDead || _battleManager == null || IsBusy())
            {
                return;
            }

            _character.SyncPosition();
            EventManager.TriggerEvent(EventList.BeforeMovementStart);
            EventManager.TriggerEvent(EventList.PlayerWait);
            _battleManager.MakeTurn();
        }

        /// <summary>
        /// Keeps the last direction pressed during a turn for when it is over.
        /// </summary>
        protected virtual void SaveInputs()
        {
            Vector2 direction = ReadDirection();
            if (direction != Vector2.zero)
            {
                _savedDirection = direction;
            }
        }

        /// <summary>
        /// Input is held while the game is paused, a window, dialog, pop-up or cutscene is open, the
        /// camera blends, the hero is moved by a script or a skill is being aimed or played.
        /// </summary>
        protected virtual bool IsBlocked()
        {
            return CommonBlocker.IsBlocked(CommonBlocks.Pause)
                || CommonBlocker.IsBlocked(CommonBlocks.CommonBlocker)
                || CommonBlocker.IsBlocked(CommonBlocks.Player)
                || CommonBlocker.IsBlocked(CommonBlocks.HeroMove)
                || CommonBlocker.IsBlocked(CommonBlocks.InGameInput)
                || CommonBlocker.IsBlocked(CommonBlocks.Main)
                || CommonBlocker.IsBlocked(CommonBlocks.ScriptedMove)
                || CommonBlocker.IsBlocked(CommonBlocks.Transition)
                || CommonBlocker.IsBlocked(CommonBlocks.SCREEN)
                || CommonBlocker.IsBlocked(CommonBlocks.Stop)
                || CommonBlocker.IsBlocked(CommonBlocks.SkillSelection)
                || CommonBlocker.IsBlocked(CommonBlocks.All)
                || CommonBlocker.IsBlocked(CommonBlocks.ChangeActiveFloor)
                || CommonBlocker.IsBlocked(CommonBlocks.CatalogOpened)
                || CommonBlocker.IsBlocked(CommonBlocks.Cutscene)
                || CommonBlocker.IsBlocked(CommonBlocks.InputUI)
                || CommonBlocker.IsBlocked(CommonBlocks.CamBlend)
                || _blocker.IsBlocked(Blocks.Movement)
                || _blocker.IsBlocked(Blocks.Input)
                || _blocker.IsBlocked(Blocks.Skill)
                || _blocker.IsBlocked(Blocks.PlayerSkill)
                || _blocker.IsBlocked(Blocks.All)
                || _blocker.IsBlocked(Blocks.Dialog)
                || _blocker.IsBlocked(Blocks.Info)
                || _blocker.IsBlocked(Blocks.Cutscene)
                || _blocker.IsBlocked(Blocks.MapClosed)
                || _blocker.IsBlocked(Blocks.BoxOpened)
                || _blocker.IsBlocked(Blocks.Intercept)
                || _blocker.IsBlocked(Blocks.LetterOpened)
                || _blocker.IsBlocked(Blocks.ChestOpening);
        }

        private bool IsBusy()
        {
            return _battleManager.IsTurnActive || _character.IsMoving;
        }

        private void MakeAction(Vector2 direction)
        {
            _character.SyncPosition();
            var tileChecker = _character.TileChecker;
            tileChecker.UpdateChecker(direction);

            var interactable = _interactions != null
                ? _battleManager.BattleGround.CheckComponent<IInteractable>(_character.CurrentPos + direction)
                : null;

            if (interactable != null && interactable.Available)
            {
                EventManager.TriggerEvent(EventList.BeforeMovementStart);
                _character.Turn(direction);
                _interactions.Interact(interactable, _battleManager.MakeTurn);
            }
            else if (tileChecker.CouldAttack())
            {
                EventManager.TriggerEvent(EventList.BeforeMovementStart);
                // Raised before the strike: a killing blow clears the room at once, and the attack has to count first.
                EventManager.TriggerEvent(EventList.PlayerAttack);
                _character.Attack(direction);
                _battleManager.MakeTurn();
            }
            else if (tileChecker.CouldMove())
            {
                EventManager.TriggerEvent(EventList.BeforeMovementStart);
                _character.Move(direction);
                Stat.PlayerMove();
                EventManager.TriggerEvent(EventList.MoveStarted);
                _battleManager.MakeTurn();
            }
            else
            {
                _character.Turn(direction);
            }
        }

        /// <summary>
        /// The direction pressed in this frame; all four are read so each keeps its press state.
        /// Confusion turns the hero's controls around.
        /// </summary>
        private static Vector2 ReadDirection()
        {
            bool left = ButtonWrap.IsAxisDown(Direction.Left);
            bool right = ButtonWrap.IsAxisDown(Direction.Right);
            bool up = ButtonWrap.IsAxisDown(Direction.Up);
            bool down = ButtonWrap.IsAxisDown(Direction.Down);

            Vector2 direction = Vector2.zero;
            if (left != right)
            {
                direction = left ? Vector2.left : Vector2.right;
            }
            else if (up != down)
            {
                direction = up ? Vector2.up : Vector2.down;
            }

            return PlayerState.IsConfused ? -direction : direction;
        }
    }
}
