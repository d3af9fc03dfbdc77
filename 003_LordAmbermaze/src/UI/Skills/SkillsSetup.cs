/*
 * Builds and runs the skill setup screen. After a short delay it creates one card per configured
 * skill under the section for its type and indexes the cards by skill id and by type. It also
 * builds a SkillSelector per type, using the width from _rowsLength. Opening on the OpenSkills
 * event blocks pause and player input, triggers the panel animation, sorts locked skills first and
 * gives input to the slot selector. Clicking a slot hands input to the selector for that slot's
 * skill type. Picking a skill, Exit or Back returns input to the slot selector, and Exit or Back
 * there closes the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using WELSANIA.Core.Selector;
using WELSANIA.Menu;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    /// <summary>
    /// Serializable so that slot UIs of one skill type and their shared highlight can be set up in
    /// the inspector; SetSelect turns that highlight on or off.
    /// </summary>
    [Serializable]
    public class SkillSlotGroup
    {
        public Player.Skills.SkillType SkillType;
        public SkillSlotSetupUI[] SkillSlots;
        public SelectionMultiActive selection;
        public void SetSelect(bool selected)
        {
            selection.Set(selected);
        }
    }
    
    public class SkillsSetup : MonoBehaviour
    {
        [SerializeField] private GameObject _skillPrefab;
        [SerializeField] private Transform _swordSection;
        [SerializeField] private Transform _bowSection;
        [SerializeField] private Transform _commonSection;
        [SerializeField] private SkillSlotSetupUI[] _skillSlotsUI;
        
        private Dictionary<int, SkillSetupEl> allSkills = new Dictionary<int, SkillSetupEl>();
        private readonly Dictionary<Player.Skills.SkillType, List<SkillSetupEl>> _skillsUi = new Dictionary<Player.Skills.SkillType, List<SkillSetupEl>>();
        private readonly Dictionary<Player.Skills.SkillType, SkillSelector> _skillSelectors = new Dictionary<Player.Skills.SkillType, SkillSelector>();
        private SkillSlotSetupUI _selectedSlotSetup;
        /// <summary>
        /// Grid width per skill type, passed to each SkillSelector. Init looks up every type that
        /// has cards here, so a type with cards but no entry makes the lookup throw.
        /// </summary>
        private readonly Dictionary<Player.Skills.SkillType, int> _rowsLength = new Dictionary<Player.Skills.SkillType, int>()
        {
            {Player.Skills.SkillType.Sword, 1},
            {Player.Skills.SkillType.Bow, 1},
            {Player.Skills.SkillType.Common, 3},
        };
        /// <summary>
        /// Only this selector receives CustomUpdate each frame; it is null while the screen is
        /// closed.
        /// </summary>
        private ISelector _currentSelector;
        private SlotsSelector _slotsSelector;
        private Animator _anim;
        private bool _active;

        IEnumerator Start()
        {
            // Subscribing and building the cards wait 0.1 seconds, and Init runs in the same frame
            // as the subscription. So Open cannot run before _anim and _slotsSelector exist.
            yield return new WaitForSeconds(0.1f);
            EventManager.StartListening(EventList.OpenSkills, Open);
            Init();
        }

        private void OnDestroy()
        {
            EventManager.StopListening(EventList.OpenSkills, Open);
        }

        void Update()
        {
            CheckOpen();
            // Input is ignored while the screen is closed.
            if(!_active) return;
            HandleInput();
        }

        public SkillSetupEl GetSkill(int id)
        {
            if (allSkills.TryGetValue(id, out var skill))
            {
                return skill; 
            }

            // Unknown ids return null instead of throwing.
            return null;
        }

        void Init()
        {
            _anim = GetComponent<Animator>();
            _slotsSelector = new SlotsSelector(_skillSlotsUI, OnSlotClick);
            var secDic = new Dictionary<Player.Skills.SkillType, Transform>()
            {
                {Player.Skills.SkillType.Sword, _swordSection},
                {Player.Skills.SkillType.Bow, _bowSection},
                {Player.Skills.SkillType.Common, _commonSection},
            };
            foreach (var skillConfig in Singleton<Player.Skills.SkillConfigs>.Instance.Configs)
            {
                secDic.TryGetValue(skillConfig.SkillType, out var section);
                var skillObj = Instantiate(_skillPrefab, section);
                var skillSetup = skillObj.GetComponentInChildren<SkillSetupEl>();
                // The prefab's root holds the card's buttons and window.
                skillSetup.Init(Player.State.GameMaster.PlayerSystem.SkillsManager.GetSkill(skillConfig.Id), skillObj);
                // Add throws if two configs share an id, so config ids must be unique.
                allSkills.Add(skillConfig.Id, skillSetup);
                RecordSkill(skillSetup.SkillType, skillSetup);
            }

            // Selectors are made only for types that received at least one card. That is why
            // UpdateSprites can index _skillSelectors with every key of _skillsUi.
            foreach (Player.Skills.SkillType skillType in Enum.GetValues(typeof(Player.Skills.SkillType)))
            {
                if (_skillsUi.TryGetValue(skillType, out var skillsList))
                {
                    int selectorWidth = _rowsLength[skillType];
                    // skillType is the foreach variable, which C# captures fresh for each
                    // iteration, so each callback reports its own type.
                    var skillSelector = new SkillSelector(skillsList,(int skillId) =>
                    {
                        OnSkillClick(skillType, skillId);
                    }, selectorWidth); 
                    _skillSelectors.Add(skillType, skillSelector);
                }
            }
        }
        
        private void RecordSkill(Player.Skills.SkillType skillType, SkillSetupEl skillSetup)
        {
            if (_skillsUi.TryGetValue(skillType, out var skills))
            {
                skills.Add(skillSetup); 
            }
            else
            {
                var list = new List<SkillSetupEl>();
                list.Add(skillSetup);
                skills = list;
                _skillsUi.Add(skillType, skills);
            }
        }

        void CheckOpen()
        {
        }

        void HandleInput()
        {
            _currentSelector?.CustomUpdate();
            if (ButtonWrap.GetButtonDown(CommonButtons.Exit) || ButtonWrap.GetButtonDown(CommonButtons.Back))
            {
                // Back on the slot list closes the screen. From a skill list it drops the
                // highlight and returns to choosing slots.
                if (_currentSelector == _slotsSelector)
                {
                    OnExit();
                }
                else
                {
                    _currentSelector?.Deactivate();
                    Reset();
                }
                
            }
        }

        public void Open()
        {
            CommonBlocker.Block(CommonBlocks.Pause);
            CommonBlocker.Block(CommonBlocks.Player);
            _anim.SetTrigger("show");
            // Input always starts on the slot list when the screen opens.
            _currentSelector = _slotsSelector;
            _slotsSelector.Activate();
            UpdateSprites();
            _active = true;
        }

        void Close()
        {
            _anim.ResetTrigger("show");
            CommonBlocker.Unblock(CommonBlocks.Pause);
            CommonBlocker.Unblock(CommonBlocks.Player);
            _slotsSelector?.Deactivate();
            _currentSelector?.Deactivate();
            _currentSelector = null;
            _active = false;
            
        }

        void OnExit()
        {
            // Toggles the screen; when reached from HandleInput, the screen is always active, so
            // it closes.
            if (_active)
            {
                Close();
            }
            else
            {
                Open();
            }
        }

        public void OnOpened()
        {
            
        }

        void UpdateSprites()
        {
            foreach (var skillType in _skillsUi.Keys)
            {
                var skillUis = _skillsUi[skillType];
                var skillSelector = _skillSelectors[skillType];
                // OrderBy on a bool puts false first, so locked skills come before unlocked ones.
                // Being a stable sort, it keeps config order within each group. The sorted copy
                // goes to the selector, while _skillsUi keeps its original order.
                skillUis = skillUis.OrderBy((skillSetupUi) => skillSetupUi.IsUnlocked()).ToList();
                skillSelector.UpdateList(skillUis);

                for (int i = 0; i < skillUis.Count; i++)
                {
                    var skillUi = skillUis[i];
                    skillUi.CheckSprite();
                    if (!skillUi.IsUnlocked())
                    {
                        // Only locked cards are moved, to their sorted index among their siblings.
                        // The moved object is the instantiated prefab root, since the card
                        // component was found in its children.
                        skillUi.transform.parent.SetSiblingIndex(i);
                    }
                }
            }
        }

        void OnSlotClick(int slotId)
        {
            SelectSkill(slotId);
        }
        
        void SelectSkill(int slotId)
        {
            // slotId indexes _skillSlotsUI directly, so it must lie within that array.
            _selectedSlotSetup = _skillSlotsUI[slotId];
            if (_skillSelectors.TryGetValue(_selectedSlotSetup.SkillType, out var selector))
            {
                // If the slot's type has no selector, input stays on the slot list.
                _currentSelector = selector;
            }
        }

        void OnSkillClick(Player.Skills.SkillType skillType, int skillId)
        {
            // The chosen type and skill id are not used here; choosing a skill only returns input
            // to the slot list.
            Reset();
        }

        void Reset()
        {
            _currentSelector = _slotsSelector;
        }
    }
}
