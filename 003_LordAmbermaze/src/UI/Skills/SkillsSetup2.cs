/*
 * Runs the skill shop screen. After a short delay it subscribes to the open event and builds one
 * element per skill in a sword, bow or common section, grouped by skill type. These lists feed a
 * SkillsSelector, and each skill type that has a slot group gets a SlotSelector. Open pauses time,
 * blocks player, pause and menu input, and sorts the lists. Input is read only while the screen is
 * active and controllable. Clicking a skill that can be bought or upgraded shows an approval card:
 * Use or Jump confirms and Back cancels. Back in the skills list closes the screen, and Back in a
 * slot list returns to the skills list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.LocalizationText;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using LordAmbermaze.UI.Tutor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Skills
{
    public class SkillsSetup2 : MonoBehaviour
    {
        [SerializeField] private GameObject _skillPrefab;
        [SerializeField] private GameObject _skillButtonsPrefab;
        [SerializeField] private GameObject _goldContainer;

        [SerializeField] private Transform _swordSection;
        [SerializeField] private Transform _bowSection;
        [SerializeField] private Transform _commonSection;

        [SerializeField] private Transform _buttonsSwordSection;
        [SerializeField] private Transform _buttonsBowSection;
        [SerializeField] private Transform _buttonsCommonSection;

        [SerializeField] private SkillSlotGroup[] _slotsGroup;

        [SerializeField] private TutorManager skillTutor;

        [SerializeField] private Transform butonTransform;


        /// <summary>
        /// Toggled together to show or hide the approval card and its prompts.
        /// </summary>
        [SerializeField] private GameObject[] approveObjs;
        [SerializeField] private RectTransform approveCardTransform;
        [SerializeField] private SkillSetupEl approveSkillSetupEl;
        [SerializeField] private GameObject approvedButtons;
        [SerializeField] private TextMeshProUGUI monologText;
        /// <summary>
        /// While true, Back and Use are read as cancel and confirm for the pending purchase before
        /// selector input runs.
        /// </summary>
        private bool needApprove;

        /// <summary>
        /// Set by the "Skill:bought:3" event and consumed on the next Close.
        /// </summary>
        private bool needShowSkillTutor;

        #region Select

        private ISkillSetupEl _lastSelectedSkillSetup;
        /// <summary>
        /// Remembered by SelectSkill so OnSlotClick knows which skill to place in the clicked slot.
        /// </summary>
        private Skill _selectedSkill;
        /// <summary>
        /// Either the skills selector or one slot selector; HandleInput updates only this one each
        /// frame.
        /// </summary>
        protected ISelector _currentSelector;

        #endregion

        private IEnumerator Start()
        {
            // WaitForSeconds uses scaled time, so the delay is 0.1 s of game time before listening
            // and building.
            yield return new WaitForSeconds(0.1f);
            StartListening();
            Init();
        }

        protected Animator _anim;

        private bool _init;
        protected bool _active;
        protected bool _controllable;

        protected SkillsSelector _skillsSelector;
        /// <summary>
        /// Holds an entry only for skill types that have a slot group in _slotsGroup.
        /// </summary>
        private readonly Dictionary<SkillType, SlotSelector> _slotSelectors = new Dictionary<SkillType, SlotSelector>();

        /// <summary>
        /// Keeps insertion order; sorted copies go to the selector but are not stored back here.
        /// </summary>
        private readonly Dictionary<SkillType, List<ISkillSetupEl>> _skillsUi =
            new Dictionary<SkillType, List<ISkillSetupEl>>();

        private readonly Dictionary<SkillType, int> _rowsLength = new Dictionary<SkillType, int>
        {
            { SkillType.Sword, 1 },
            { SkillType.Bow, 1 },
            { SkillType.Common, 3 }
        };

        private readonly List<ISkillSetupEl> _allSkillsUi = new List<ISkillSetupEl>();

        protected virtual void StartListening()
        {
            EventManager.StartListening(EventList.OpenSkillsShop, Open);
            EventManager.StartListening("Skill:bought:3", RecordTutor);
        }

        private void OnDestroy()
        {
            EventManager.StopListening(EventList.OpenSkillsShop, Open);
            EventManager.StopListening("Skill:bought:3", RecordTutor);
        }

        private void RecordTutor()
        {
            needShowSkillTutor = true;
        }

        protected virtual GameObject CreateSkillButton(Skill skill)
        {
            var buttonSections = new Dictionary<SkillType, Transform>
            {
                { SkillType.Sword, _buttonsSwordSection },
                { SkillType.Bow, _buttonsBowSection },
                { SkillType.Common, _buttonsCommonSection }
            };
            buttonSections.TryGetValue(skill.SkillType, out var parentObj);

            // The button is always parented under butonTransform, whatever the skill type.
            return Instantiate(_skillButtonsPrefab, butonTransform);
        }

        protected void Init()
        {
            // Guards against building twice, because both Start and Open call Init.
            if (_init)
            {
                return;
            }

            _init = true;
            _anim = GetComponent<Animator>();

            var sections = new Dictionary<SkillType, Transform>
            {
                { SkillType.Sword, _swordSection },
                { SkillType.Bow, _bowSection },
                { SkillType.Common, _commonSection }
            };

            var skills = GameMaster.PlayerSystem.SkillsManager.Skills;

            foreach (var skill in skills)
            {
                sections.TryGetValue(skill.SkillType, out var parentObj);
                // When a skill type has no section, parentObj is null and the element is created
                // at the scene root.
                var newGo = Instantiate(_skillPrefab, parentObj);
                var obj = CreateSkillButton(skill);
                var skillSetupUi = newGo.GetComponentInChildren<ISkillSetupEl>();
                skillSetupUi.Init(skill, obj);
                RecordSkill(skillSetupUi);
            }

            // Lookups by key throw if a type has no skills, so each of the three types needs at
            // least one element.
            _skillsSelector = new SkillsSelector(
                _skillsUi[SkillType.Sword],
                _skillsUi[SkillType.Bow],
                _skillsUi[SkillType.Common],
                OnSkillClick,
                OnSkillAltClick,
                OnSkillSelect);

            foreach (SkillType skillType in System.Enum.GetValues(typeof(SkillType)))
            {
                var skillSlots = _slotsGroup.FirstOrDefault(slotGroup => slotGroup.SkillType == skillType);
                // Types without a slot group get no SlotSelector, so SelectSkill and RemoveSkill
                // do nothing for them.
                if (skillSlots == null)
                {
                    continue;
                }

                var slotSelector = new SlotSelector(skillSlots.SkillSlots, OnSlotClick);

                _slotSelectors.Add(skillType, slotSelector);
            }

            // Indexing skills[0] requires a non-empty skill list.
            approveSkillSetupEl?.FirstInit(skills[0], approvedButtons);
        }

        protected virtual void Update()
        {
            CheckOpen();

            if (!_active || !_controllable)
            {
                return;
            }

            // Nothing is read until Open sets _active and OnOpened sets _controllable.
            HandleInput();
        }

        private void CheckOpen()
        {
        }

        protected void HandleInput()
        {
            // Read once per frame and shared by the approval branch and the navigation branch
            // below.
            var pressBack = ButtonWrap.GetButtonDown(CommonButtons.Back) ||
                            ButtonWrap.GetButtonDown(CommonButtons.Exit);

            if (needApprove)
            {
                var pressUse = ButtonWrap.GetButtonDown(CommonButtons.Use) ||
                               ButtonWrap.GetButtonDown(CommonButtons.Jump);

                if (pressBack)
                {
                    ClearApprove();
                    return;
                }

                // With neither button pressed, control falls through to normal selector input
                // while the card stays open.
                if (pressUse)
                {
                    Approve();
                    return;
                }
            }

            _currentSelector?.CustomUpdate();

            if (pressBack == false)
            {
                return;
            }

            // Back from the top-level list leaves the screen; _active is true here, so OnExit
            // closes it.
            if (_currentSelector == _skillsSelector)
            {
                OnExit();
                return;
            }

            _currentSelector?.Deactivate();

            // Back from a slot list returns control to the skills list and clears every group
            // highlight.
            Reset();
        }

        private void ClearApprove()
        {
            SetApproveObjs(false);
            needApprove = false;
            // OnSkillClick assigns _lastSelectedSkillSetup before it sets needApprove, so it is
            // set whenever this runs.
            _lastSelectedSkillSetup.OnUnClick();
        }

        private void Approve()
        {
            // Runs before ClearApprove so the purchase is done before the element gets OnUnClick.
            OnApprove();
            ClearApprove();
        }

        private void SetApproveObjs(bool show)
        {
            foreach (var obj in approveObjs)
            {
                obj.gameObject.SetActive(show);
            }
        }

        private void RecordSkill(ISkillSetupEl skillSetup)
        {
            _allSkillsUi.Add(skillSetup);
            var skillType = skillSetup.SkillType;
            // The list for a type is created when the first element of that type is recorded;
            // later ones are appended.
            if (_skillsUi.TryGetValue(skillType, out var skillsList))
            {
                skillsList.Add(skillSetup);
            }
            else
            {
                skillsList = new List<ISkillSetupEl>
                {
                    skillSetup
                };
                _skillsUi.Add(skillType, skillsList);
            }
        }

        protected virtual void OnSkillClick(ISkillSetupEl skillSetup)
        {
            var skill = skillSetup.Skill;

            // && binds tighter than ||: a purchasable skill always qualifies, and an unlocked
            // skill qualifies only if it has an upgrade. A locked skill that cannot be bought does
            // nothing.
            if (skill.IsAvailableToPurchase() || skill.IsUnlocked && skill.HaveUpgrade())
            {
                _lastSelectedSkillSetup = skillSetup;
                if (skillSetup is IHaveRect haveRect)
                {
                    // The approval card is placed over the clicked element when that element
                    // exposes a RectTransform.
                    approveCardTransform.position = haveRect.RectTransform.position;
                }

                skillSetup.OnClick();

                approveSkillSetupEl.SetSkill(skillSetup.Skill);
                SetApproveObjs(true);
                needApprove = true;

                // The prompt key follows the same test as OnApprove: buying if purchasable,
                // otherwise upgrading.
                var monologTextKey = skill.IsAvailableToPurchase() ? Texts.BuySkill : Texts.BuySkillUpgrade;

                monologText.text = KeyMultiLocalization.tr(monologTextKey, "Biom0");
                monologText.font = MultiLocalization.Instance.getCurrentFont();
            }
        }

        protected void OnApprove()
        {
            var skill = _lastSelectedSkillSetup.Skill;

            // Purchase is checked first, so a skill that can be both bought and upgraded is
            // bought.
            if (skill.IsAvailableToPurchase())
            {
                BuySkill(_lastSelectedSkillSetup);
            }
            else if (skill.HaveUpgrade())
            {
                BuyUpgrade(_lastSelectedSkillSetup);
            }
        }

        protected virtual void OnSkillAltClick(ISkillSetupEl skillSetup)
        {
        }

        protected void SelectSkill(ISkillSetupEl skillSetup)
        {
            var skill = skillSetup.Skill;
            _selectedSkill = skill;

            // Input moves from the skills list to the slot list of the skill's type; without such
            // a list the skills selector stays deactivated.
            _skillsSelector.Deactivate();
            SoundManager.PlaySound(SoundType.OpenMenu, 0, true, 0, 0, SoundGroup.UI);

            if (_slotSelectors.TryGetValue(skill.SkillType, out var slotSelector))
            {
                slotSelector.Activate();
                _currentSelector = slotSelector;
            }
        }

        protected void RemoveSkill(ISkillSetupEl skillSetup)
        {
            var skill = skillSetup.Skill;
            SoundManager.PlaySound(SoundType.OpenMenu, 0, true, 0, 0, SoundGroup.UI);

            if (_slotSelectors.TryGetValue(skill.SkillType, out var slotSelector))
            {
                // Only skill types with a slot selector can have a skill removed; the element and
                // the list's previous selection are then refreshed.
                slotSelector.RemoveSkill(skill);
                skillSetup.OnChange();
                _skillsSelector.CheckPrevSelected();
            }
        }

        private void BuyUpgrade(ISkillSetupEl skillSetup)
        {
            skillSetup.BuyUpgrade();
            skillSetup.OnChange();
        }

        private void BuySkill(ISkillSetupEl skillSetup)
        {
            skillSetup.Buy();
            skillSetup.OnChange();
        }

        private void OnSkillSelect(ISkillSetupEl skill)
        {
            foreach (var group in _slotsGroup)
            {
                // Highlights only the slot group whose type matches the focused skill and clears
                // the others.
                group.SetSelect(group.SkillType == skill.SkillType);
            }
        }

        private void OnSlotClick(SkillSlotSetupUI slot)
        {
            // Places the skill stored by SelectSkill, then hands input back to the skills list and
            // restores its previous selection.
            slot.Set(_selectedSkill);

            _currentSelector?.Deactivate();
            _currentSelector = _skillsSelector;

            _skillsSelector.CheckPrevSelected();
            _skillsSelector.Restore();
        }

        protected void Reset()
        {
            // Makes the skills list current without calling Activate on it; Open activates it
            // separately.
            _currentSelector = _skillsSelector;

            foreach (var group in _slotsGroup)
            {
                group.SetSelect(false);
            }
        }

        public virtual void Open()
        {
            Init();

            CommonBlocker.Block(CommonBlocks.Player);
            CommonBlocker.Block(CommonBlocks.Pause);
            CommonBlocker.Block(CommonBlocks.Menu);

            SoundManager.PlaySound(SoundType.OpenMenu, 0, true, 0, 0, SoundGroup.UI);

            EventManager.TriggerEvent(EventList.ShowPopupResources);

            // Time is frozen while the shop is open; Close sets it back to 1.
            Time.timeScale = 0f;

            _anim.SetTrigger("show");
            Reset();

            // Sorting happens on every open, so purchases made since the last open change the
            // order.
            UpdateSprites();

            _skillsSelector.Activate();
            _active = true;
        }

        public virtual void Close()
        {
            _anim.ResetTrigger("show");

            CommonBlocker.Unblock(CommonBlocks.Player);
            CommonBlocker.Unblock(CommonBlocks.Pause);
            CommonBlocker.Unblock(CommonBlocks.Menu);

            EventManager.TriggerEvent(EventList.HidePopupResources);

            Time.timeScale = 1f;
            SoundManager.PlaySound(SoundType.OpenMenu, 0, true, 0, 0, SoundGroup.UI);

            _skillsSelector?.Deactivate();

            // Clearing the current selector means no selector receives input until the next Open
            // resets it.
            _currentSelector?.Deactivate();
            _currentSelector = null;
            _active = false;
            _controllable = false;

            EventManager.TriggerEvent("StartDelayedTutor");

            // The skill tutorial runs at most once per recorded event, because the flag is cleared
            // before activating it.
            if (!needShowSkillTutor)
            {
                return;
            }

            needShowSkillTutor = false;
            skillTutor?.Activate();
        }

        #region Common

        /// <summary>
        /// Toggles the screen: closes if it is active, otherwise opens it.
        /// </summary>
        private void OnExit()
        {
            if (_active)
            {
                Close();
                return;
            }

            Open();
        }

        #endregion

        protected void UpdateSprites()
        {
            var swordSkillsList = GetUpdatedList(SkillType.Sword);
            var bowSkillsList = GetUpdatedList(SkillType.Bow);
            var commonSkillsList = GetUpdatedList(SkillType.Common);

            _skillsSelector.UpdateLists(swordSkillsList, bowSkillsList, commonSkillsList);
        }

        private List<ISkillSetupEl> GetUpdatedList(SkillType skillType)
        {
            var skillsList = _skillsUi[skillType];
            skillsList = SortList(skillsList);
            for (var i = 0; i < skillsList.Count; ++i)
            {
                var skillSetup = skillsList[i];
                skillSetup.CheckSprite();
                // Sibling index follows the sorted position, so the layout order on screen matches
                // the sort.
                skillSetup.SetSiblingIndex(i);
            }

            return skillsList;
        }

        protected virtual List<ISkillSetupEl> SortList(List<ISkillSetupEl> skillsList)
        {
            // false sorts before true, so unlocked skills come first, then purchasable ones.
            // OrderBy is stable, so ties keep insertion order. Example: A locked and not
            // purchasable, B unlocked, C locked but purchasable gives B, C, A.
            return skillsList
                .OrderBy(skillSetupUi => !skillSetupUi.IsUnlocked())
                .ThenBy(skillSetupUi => !skillSetupUi.IsAvailableToPurchase()).ToList();
        }

        /// <summary>
        /// Until this runs after Open, Update ignores all input.
        /// </summary>
        public void OnOpened()
        {
            _controllable = true;
        }
    }
}
