/*
 * Toggles the long-sword passive effect on the player's skill. Activate stores its callbacks,
 * marks the skill active and immediately calls UseSkill. UseSkill switches the passive on if it is
 * off and off if it is on, then ends the skill. No mana is spent and no input is read, so the
 * click and per-frame hooks do nothing.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.State;
using UnityEngine;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Depot;

namespace LordAmbermaze.Player.Skills
{
    public class LongSwordSkillAction : MonoBehaviour, ISkillAction
    {
        [SerializeField] private bool tutor = false;
        
        [SerializeField] private Sprite _sprite;
        public Sprite Sprite => _sprite;
        public int Id => 3;
        public SkillType SkillType => SkillType.Sword;
        
        /// <summary>
        /// Availability is the account-stored LongSwordAttack counter compared against 0 with
        /// GreaterOrEqual.
        /// </summary>
        private Condition _availableBaseCondition = new Condition(StorageType.Account, CommonCounters.LongSwordAttack, 0, comparators.GreaterOrEqual);
        
        private IBattleGround _battleGround;
        private IBattleManager _battleManager;
        private IPlayerInput _playerInput;
        private IAnimManager _animManager;
        private Skill _skill;
        private ActiveEffectsManager _effectsManager;
        private IBlocker _blocker;
        private Transform _transform;
        private ResistanceManager _resistanceManager;

        private PermanentEffectsState _premanentEffectsState {
            get { return Storage.Instance.DataS.PermanentEffectsState; }
        }
        
        private bool _active;
        private bool _skillUseAction = false;

        private Action _callback;
        private Action _onSkillActivate;

        public void Init(Transform moveTransform)
        {
            // Only the transform, resistance manager, active effects manager and skill are cached;
            // the other interface fields are not assigned here.
            _transform = moveTransform;
            _resistanceManager = _transform.GetComponentInChildren<ResistanceManager>();
            _effectsManager = GameMaster.PlayerSystem.ActiveEffectsManager;
            _skill = GameMaster.PlayerSystem.SkillsManager.GetSkill(Id);
        }

        public void ClickDetected() { }
        
        public void MakeUpdate() { }
        
        private void UseSkill()
        {
            
            // Each activation flips the state, so two uses in a row restore the original passive
            // setting.
            if (_skill.PassiveActivated)
            {
                _skill.RemovePassiveEffect();
            }
            else
            {
                _skill.AddPassiveEffect();
            }

            // The deactivate callback is dropped without being called and the active flag is
            // cleared, so the skill finishes within Activate.
            _callback = null;
            _active = false;
        }

        public void Activate(Action deactivate, Action onSkillActivate)
        {
            _onSkillActivate = onSkillActivate;
            _callback = deactivate;
            _active = true;
            UseSkill();
        }

        public bool IsAvailable()
        {
            return _availableBaseCondition.Test();
        }
    }
}
