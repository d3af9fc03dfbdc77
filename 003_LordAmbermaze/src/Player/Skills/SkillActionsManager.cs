/*
 * Routes button presses and direct requests to the ISkillAction components found under the
 * player's transform. Each SkillSlot is mirrored in a SkillActionSlot, filled from the saved slot
 * state at init and again whenever SkillSlotsManager reports a change. Slots are filtered by the
 * skill types the current weapon allows. One action is kept as active and gets MakeUpdate calls
 * until it calls back through OnDeactivate, which also runs the most recently stored callback.
 */
using System.Collections.Generic;
using WELSANIA.Core;
using UnityEngine;
using UnityEngine.Localization;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.State;
using System.Linq;
using System;

namespace LordAmbermaze.Player.Skills
{
    public class SkillActionsManager : MonoBehaviour, ISkillActionsManager
    {
        public ISkillAction[] AllSkillActions { get; private set; }

        private ISkillManager _skillManager;
        private Weapon _curWeapon;

        /// <summary>
        /// Only Weapon.Sword has an entry; it allows Sword, Common and Bow slots.
        /// </summary>
        private readonly Dictionary<Weapon, HashSet<SkillType>> _availableSkillTypesDict =
            new Dictionary<Weapon, HashSet<SkillType>>()
            {
                {
                    Weapon.Sword, new HashSet<SkillType>() { SkillType.Sword, SkillType.Common, SkillType.Bow }
                }
            };
        private HashSet<SkillType> _availableSkillTypes;
        
        private ISkillAction _activeSkill;
        private IPlayerInput _playerInput;
        private System.Action _callback;
        /// <summary>
        /// Set by each activation so that the first CustomUpdate afterwards skips MakeUpdate.
        /// </summary>
        private bool _justActivated;
        
        private SkillActionSlot[] _skillActionSlots;

        /// <summary>
        /// The order matters. Slots must exist before LoadSlots fills them, and LoadSlots looks
        /// actions up in AllSkillActions, so the actions are collected and initialized first.
        /// </summary>
        public void Init(Transform moveTransform, IPlayerInput playerInput)
        {
            _skillManager = GameMaster.PlayerSystem.SkillsManager;
            InitSlots();
           
            OnWeaponChange();
            AllSkillActions = moveTransform.GetComponentsInChildren<ISkillAction>();
            foreach (var skill in AllSkillActions)
                skill.Init(moveTransform);   
            LoadSlots();
        }

        public void CustomUpdate()
        {
            // The update right after an activation only clears the flag, so MakeUpdate first runs
            // on the call after that.
            if (_justActivated)
            {
                _justActivated = false;
                return;
            }

            _activeSkill?.MakeUpdate();
        }
        
        private void InitSlots()
        {
            var skillSlots = GameMaster.PlayerSystem.SkillSlotsManager.SkillSlots;
            var length = skillSlots.Length;
            _skillActionSlots = new SkillActionSlot[length];
            for (var i = 0; i < length; i++)
            {
                var skillSlot = skillSlots[i];
                _skillActionSlots[i] = new SkillActionSlot(skillSlot);
            }
        }

        /// <summary>
        /// Matches only slots whose type the current weapon allows; returns null when none has that
        /// position.
        /// </summary>
        public SkillActionSlot GetSlotByPos(int slotPos)
        {
            return _skillActionSlots.FirstOrDefault(
                skillSlot => _availableSkillTypes.Contains(skillSlot.SkillType) && skillSlot.SlotPos == slotPos);
        }
        
        private ISkillAction GetSkillById(int skillId)
        {
            return AllSkillActions.FirstOrDefault(skillAction => skillAction.Id == skillId);
        }

        private SkillActionSlot GetSlot(int slotId)
        {
            return _skillActionSlots.FirstOrDefault(skillSlot => skillSlot.SlotId == slotId);
        }

        private void OnEnable()
        {
            GameMaster.PlayerSystem.SkillSlotsManager.OnSlotChanged += OnSlotChanged;
        }

        private void OnDisable()
        {
            GameMaster.PlayerSystem.SkillSlotsManager.OnSlotChanged -= OnSlotChanged;
        }

        /// <summary>
        /// Looks up the skill id saved for the slot, then the action with that id. An id with no
        /// matching action gives null, which clears the slot.
        /// </summary>
        private void OnSlotChanged(int slotId)
        {
            var slot = GetSlot(slotId);

            var skillId = Storage.Instance.DataS.SlotsState.GetSkill(slotId);
            var skillAction = GetSkillById(skillId);
            slot.SetSkill(skillAction);
        }

        /// <summary>
        /// Reloads slot ids 0 to 4.
        /// </summary>
        private void LoadSlots()
        {
            for (var i = 0; i < 5; i++)
            {
                OnSlotChanged(i);
            }
        }
        
        private void OnWeaponChange()
        {
            _availableSkillTypesDict.TryGetValue(_curWeapon, out _availableSkillTypes);
        }

        
        /// <summary>
        /// Activates by id without going through any slot and passes no onSkillActivate, so no
        /// slot's OnActivate runs on this path.
        /// </summary>
        public void ActivateSkill(int skillId, Action callback)
        {
            _callback = callback;
            var skillAction = GetSkillById(skillId);
            skillAction.Activate(OnDeactivate, null);
            _activeSkill = skillAction;
            _justActivated = true;
        }

        /// <summary>
        /// Every slot bound to the pressed button is activated if it passes the weapon filter, the
        /// cooldown and ownership check, and any IConditionedSkill check. The last one activated
        /// becomes _activeSkill.
        /// </summary>
        private void CheckSlotActivation(string pressedButton)
        {
            foreach (var actionSlot in _skillActionSlots)
            {
                if (SlotWasPressed(actionSlot, pressedButton))
                {
                    if (actionSlot.CouldUse)
                    {
                        var skillAction = actionSlot.SkillAction;

                        if (CouldSkillBeActivated(skillAction))
                        {
                            skillAction.Activate(OnDeactivate, actionSlot.OnSkillActivate);
                            _activeSkill = skillAction;
                            _justActivated = true;
                        }
                    }
                }
            }
        }

        private bool CouldSkillBeActivated(ISkillAction skillAction)
        {
            // Actions that don't implement IConditionedSkill always pass.
            return skillAction is not IConditionedSkill conditionedSkill || conditionedSkill.IsPossibleActivate();
        }

        /// <summary>
        /// Runs the callback stored by the latest TryActivateSlot or ActivateSkill;
        /// SlotClickDetected does not replace it.
        /// </summary>
        private void OnDeactivate()
        {
            _activeSkill = null;
            _callback?.Invoke();
        }

        private bool SlotWasPressed(SkillActionSlot skillActionSlot, string pressedButton)
        {
            return !skillActionSlot.IsEmpty &&
                   _availableSkillTypes.Contains(skillActionSlot.SkillType) && skillActionSlot.Button == pressedButton;
        }


        public void TryActivateSlot(string slotButton, Action callback)
        {
            _callback = callback;
            CheckSlotActivation(slotButton);
        }
        
        /// <summary>
        /// Works like CheckSlotActivation, with two differences. A press on the slot of the action
        /// that is already active forwards the click to it instead of reactivating. A different
        /// action first passes the click to the current one, then takes over.
        /// </summary>
        public void SlotClickDetected(string pressedButton)
        {
            foreach (var actionSlot in _skillActionSlots)
            {
                if (SlotWasPressed(actionSlot, pressedButton))
                {
                    if (actionSlot.CouldUse)
                    {
                        var skillAction = actionSlot.SkillAction;

                        if (CouldSkillBeActivated(skillAction))
                        {
                            if (_activeSkill != skillAction)
                            {
                                _activeSkill?.ClickDetected();
                                skillAction.Activate(OnDeactivate, actionSlot.OnSkillActivate);
                                _activeSkill = skillAction;
                                _justActivated = true;
                            }
                            else
                            {
                                skillAction.ClickDetected();
                            }
                        }
                    }
                }
            }
        }
    }
}
