/*
 * Runs an area attack skill that fires after an explosion animation. Init must run first, since it
 * finds the attacker, the animation manager and the skill data. Activate stores the two callbacks
 * and calls UseSkill. UseSkill checks and spends mana unless tutor is set, then plays the
 * animation. When the animation finishes, it attacks, raises the activation events, calls the
 * deactivate callback once and resets the state. A cutscene event sends control to Attack, which
 * runs the same animation and attack with no mana, sound or events.
 */
using System;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using WELSANIA.Core;
using UnityEngine;
using LordAmbermaze.Core.Enums;

namespace LordAmbermaze.Player.Skills {
    using static LordAmbermaze.Player.State.GameMaster;

    public class AroundAttackSkillAction : MonoBehaviour, ISkillAction {
        [SerializeField]
        private bool tutor;

        [SerializeField]
        private Sprite _sprite;
        [SerializeField]
        private IAttacker _attacker;

        private Skill _skill;

        private IAnimManager _animManager;

        private Transform _transform;
        
        /// <summary>
        /// Set to true by Activate and back to false when the animation callback finishes.
        /// </summary>
        private bool _active;

        private bool _skillUseAction;

        private Action _callback;

        private Action _onSkillActivate;

        public Sprite Sprite => _sprite;
        public int Id => 10;
        public SkillType SkillType => Skills.SkillType.Common;

        private void OnEnable() {
            // Subscribes while enabled, so the cutscene can start the attack; the matching
            // unsubscribe in OnDisable stops calls to a disabled object.
            EventManager.StartListening("CutsceneAroundAttack", Attack);
        }

        private void OnDisable() {
            EventManager.StopListening("CutsceneAroundAttack", Attack);
        }

        public void Init(Transform moveTransform) {
            _transform = moveTransform;
            _attacker = GetComponentInChildren<IAttacker>();
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            // The attacker gets the battle manager found among the parents of moveTransform.
            _attacker.Init(moveTransform.GetComponentInParent<IBattleManager>(), moveTransform);
            _skill = PlayerSystem.SkillsManager.GetSkill(Id);
        }

        public void ClickDetected() {
        }

        public void MakeUpdate() { }

        void UseSkill() {
            if (!tutor)
            {
                // Looked up again on every use instead of reusing the value stored by Init.
                _skill = PlayerSystem.SkillsManager.GetSkill(Id);
                // When mana is short it returns before the animation, so the deactivate callback
                // is not invoked and _active stays true.
                if (!PlayerState.HaveMana(_skill.Cooldown.ManaCost))
                {
                    return;
                }
                // The activation callback runs before the mana is spent.
                _onSkillActivate?.Invoke();
                PlayerState.TrySpendMana(_skill.Cooldown.ManaCost);
            }

            _animManager.Play(AnimTypes.explosion, () =>
            {
                SoundManager.PlaySound(SoundType.shield, 0.0f, true);
                _attacker.Attack(Vector2.zero, null);
                _callback?.Invoke();
                EventManager.TriggerEvent(EventList.SkillActivation);
                EventManager.TriggerEvent(EventList.DamageSkillActivation);
                // Cleared after being invoked, so a later animation completion cannot call the
                // same deactivate callback again.
                _callback = null;
                _active = false;
            });
        }

        public void Attack()
        {
            _animManager.Play(AnimTypes.explosion, () =>
            {
                _attacker.Attack(Vector2.zero, null);
            });
        }

        public void Activate(Action deactivate, Action onSkillActivate) {
            _onSkillActivate = onSkillActivate;
            _callback = deactivate;
            _active = true;
            UseSkill();
        }

        public bool IsAvailable() {
            // Uses the common counter for this skill, compared against 0 with GreaterThan.
            return _availableBaseCondition.Test();
        }

        Condition _availableBaseCondition = new(StorageType.Common, 
            CommonCounters.AroundAttackSkill, 0, comparators.GreaterThan);
    }
}
