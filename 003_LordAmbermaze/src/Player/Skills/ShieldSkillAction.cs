/*
 * Gives the player a turn-limited full resistance shield as soon as the skill is activated.
 * Activate stores its callbacks and calls UseSkill directly. Outside tutor mode, UseSkill checks
 * and spends mana before adding the resistance to the player's ResistanceManager.
 * IsPossibleActivate lets callers refuse a new shield while one is still present.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Player.State;
using UnityEngine;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Depot;

namespace LordAmbermaze.Player.Skills
{
    public class ShieldSkillAction : MonoBehaviour, ISkillAction, IConditionedSkill
    {
        [SerializeField] private bool tutor = false;
        [SerializeField] private Sprite _sprite;
        public Sprite Sprite => _sprite;
        public int Id => 9;
        public SkillType SkillType => SkillType.Common;

        /// <summary>
        /// Availability is the account-stored ShieldSkill counter compared against 0 with
        /// GreaterOrEqual.
        /// </summary>
        private Condition _availableBaseCondition = new Condition(StorageType.Account, CommonCounters.ShieldSkill, 0, comparators.GreaterOrEqual);
        
        private IBattleGround _battleGround;
        private IBattleManager _battleManager;
        private IPlayerInput _playerInput;
        private Animations.IAnimManager _animManager;
        private IBlocker _blocker;

        private Transform _transform;
        
        private ResistanceManager _resistanceManager;

        private Skill _skill;

        private PermanentEffectsState _premanentEffectsState {
            get { return Storage.Instance.DataS.PermanentEffectsState; }
        }

        private bool _active = false;
        private bool _skillUseAction = false;
        private Action _callback;
        private Action _onSkillActivate;

        public void Init(Transform moveTransform)
        {
            _transform = moveTransform;
            _resistanceManager = _transform.GetComponentInChildren<ResistanceManager>();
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
            if (!tutor)
            {
                // The skill is fetched again for the current cost. With too little mana it returns
                // before notifying, leaving _active and _callback as Activate set them.
                _skill = GameMaster.PlayerSystem.SkillsManager.GetSkill(Id);
                if (!PlayerState.HaveMana(_skill.Cooldown.ManaCost))
                    return;
                // The notification comes after the HaveMana check but before the mana is actually
                // spent.
                _onSkillActivate?.Invoke();
                PlayerState.TrySpendMana(_skill.Cooldown.ManaCost);
            }

            // The shield lasts the ShieldLength effect plus 1 turns; for example, effect 2 gives 3
            // turns.
            int shieldLength = (int)_premanentEffectsState.GetEffect(PermanentEffectType.ShieldLength) + 1;
            EventManager.TriggerEvent(EventList.ShieldActivation);
            SoundManager.PlaySound(SoundType.SKILL_ARMOR);
            _resistanceManager.Add(new TurnsFullResistance(_resistanceManager, shieldLength));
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
            // Prevents stacking: returns false while any TurnsFullResistance is already on the
            // player.
            return _resistanceManager.Have(ShieldType.TurnsFullResistance) == false;
        }

        public bool IsAvailable()
        {
            return _availableBaseCondition.Test();
        }
    }
}
