/*
 * The skill action for skill id 15, which fires at once when activated. Outside tutorial mode it
 * pays mana and reports the activation, then attaches a TimeStop component to the battle manager's
 * object, with a length taken from the permanent effects. Activation is refused while the player
 * holds a TurnsFullResistance shield.
 */
using System;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.State;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Player.Skills
{
    public class TimeStopSkillAction : MonoBehaviour, ISkillAction, IConditionedSkill
    {
        [SerializeField] private bool tutor;
        public Sprite Sprite => _sprite;
        [SerializeField] private Sprite _sprite;
        
        private Skill _skill;
        public int Id => 15;
        
        public SkillType SkillType => SkillType.Common;


        private IBattleGround _battleGround;
        private BattleManager _battleManager;
        private IPlayerInput _playerInput;
        private IAnimManager _animManager;
        private IBlocker _blocker;
        private Transform _transform;
        private Condition _availableBaseCondition =
            new Condition(StorageType.PlayerSkill, "15");
        private ResistanceManager _resistanceManager;
        private PermanentEffectsState _premanentEffectsState => Storage.Instance.DataS.PermanentEffectsState;
        private Animator _animator;
        private bool _active;
        private bool _skillUseAction;
        private Action _callback;
        private Action _onSkillActivate;

        public void Init(Transform moveTransform)
        {

            _transform = moveTransform;
            _resistanceManager = _transform.GetComponentInChildren<ResistanceManager>();

            _battleManager = GetComponentInParent<BattleManager>();
            _animator = _transform.GetComponentInChildren<Animator>();

            // The skill is fetched again in UseSkill.
            _skill = GameMaster.PlayerSystem.SkillsManager.GetSkill(Id);
        }

        public void ClickDetected()
        {
        }

        public void MakeUpdate()
        {
        }

        private void UseSkill()
        {
            // Tutorial mode skips the mana cost and the activation report, so no cooldown callback
            // runs.
            if (!tutor)
            {
                _skill = GameMaster.PlayerSystem.SkillsManager.GetSkill(Id);
                // If mana is short it returns here, leaving _active true and the callbacks still
                // stored.
                if (!PlayerState.TrySpendMana(_skill.Cooldown.ManaCost))
                    return;
                
                _onSkillActivate?.Invoke();
            }

            // One more than the TimeStopLength permanent effect, cast to int; an effect of 2 gives
            // 3.
            var bounceCount = (int)_premanentEffectsState.GetEffect(PermanentEffectType.TimeStopLength) + 1;

            _battleManager.gameObject.AddComponent<TimeStop>().Init(bounceCount, _battleManager, _animator, tutor);
            SoundManager.PlaySound(SoundType.timestop_player_hit, 0f, true, 0.0f, 0.0f, SoundGroup.Skill);

            // Drops the deactivate callback and marks the action inactive right after starting the
            // time stop.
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

        public bool IsPossibleActivate()
        {
            return !_resistanceManager.Have(ShieldType.TurnsFullResistance);
        }

        public bool IsAvailable()
        {
            // Tests the PlayerSkill condition keyed by the same id, "15".
            return _availableBaseCondition.Test();
        }
    }
}
