/*
 * Drives one skill icon on the skill setup screen. It picks the real or locked sprite, sizes the
 * icon to twice the sprite's pixel size, and turns on a green or red border depending on whether
 * the next purchase is affordable. OnChange derives a SkillWindowState from the skill's unlock,
 * upgrade and in-use flags and pushes it to the SkillButtons and SkillWindow found on the buttons
 * object. Buy and BuyUpgrade attempt the purchase on Skill, then play feedback sounds, effects and
 * events. Init must run first, because it caches every component the other methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.UI.Indicators;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Image = UnityEngine.UI.Image;

namespace LordAmbermaze.UI.Skills
{
    public class SkillSetupEl : MonoBehaviour, ISkillSetupEl, IHaveRect
    {
        [SerializeField] private GameObject _selectedBorder;
        
        [SerializeField] private Sprite _lockedSprite;
        [SerializeField] private Image _highlightImage;

        [SerializeField]
        private GameObject _wrongOperationIndicatorObj;


        [SerializeField] private Material _grayScaleMaterial;
        [SerializeField] private Material _spriteMaterial;
        [SerializeField] private Animator buyAnim;
        [SerializeField] private Animator[] buyEffects;

        [SerializeField] private GameObject _redBorder;
        [SerializeField] private GameObject _greenBorder;
        [SerializeField] private GameObject arrow;

        [SerializeField] private GameObject[] manas;

        [SerializeField] private GameObject[] upgradesAllObjs;

        public GameObject[] disableOnClicks;

        private List<UpgradeUi> upgradesList = new List<UpgradeUi>();

        /// <summary>
        /// Maps an upgrade count to the upgrade pip slots that are shown; for example, 2 upgrades
        /// show slots 1 and 2. A count outside 0 to 3 has no key, so the lookup throws.
        /// </summary>
        private Dictionary<int, int[]>
            idsUpgrades = new Dictionary<int, int[]>()
            {
                {0, new int[] { }},
                {1, new int[] {0}},
                {2, new int[] {1, 2}},
                {3, new int[] {0, 1, 2}}
            };

        private ISelection _selection;
        private ISelection _buttonsSelection;
        private IIndicator _wrongOperationIndicator;
        private RectTransform _rectTransform;
        private Image _renderer;
        private SkillButtons _skillButtons;

        private SkillWindow _skillWindow;

        public Sprite Sprite { get; private set; }

        public int SkillId => Skill.Id;
        public Skill Skill { get; private set; }

        public SkillType SkillType => Skill.SkillType;
        protected bool IsUsed => Skill.IsUsed;
        public GameObject SkillButtonsObj { get; private set; }

        public RectTransform RectTransform => _rectTransform;

        /// <summary>
        /// Skill is assigned before FirstInit, because CheckSprite reads the property and relies on
        /// the components that FirstInit caches.
        /// </summary>
        public void Init(Skill skill, GameObject skillButtonsObj)
        {
            Skill = skill;
            FirstInit(skill, skillButtonsObj);
            CheckSprite();
        }

        public void FirstInit(Skill skill, GameObject skillButtonsObj)
        {
            SkillButtonsObj = skillButtonsObj;
            // The ISelection on this object drives the icon highlight. The one on the buttons
            // object, when present, is switched along with it.
            _selection = GetComponent<ISelection>();
            _wrongOperationIndicator = _wrongOperationIndicatorObj.GetComponent<IIndicator>();
            _renderer = GetComponent<Image>();
            // skillButtonsObj may be null; then buttons, window and buttons selection stay null
            // and every call made through ?. skips them.
            _skillButtons = skillButtonsObj?.GetComponent<SkillButtons>();
            _skillWindow = skillButtonsObj?.GetComponent<SkillWindow>();
            _buttonsSelection = skillButtonsObj?.GetComponent<ISelection>();
            _rectTransform = GetComponent<RectTransform>();
            
            _skillWindow?.Init(skill);
        }

        /// <summary>
        /// Swaps the shown skill without fetching components again. The window panels get the new
        /// skill before the sprite and state are rebuilt.
        /// </summary>
        public void SetSkill(Skill skill)
        {
            Skill = skill;
            _skillWindow?.SetSkill(skill);
            CheckSprite();
        }

        private void OnEnable()
        {
            // Every "resource" event re-evaluates the border colors. Listening stops in OnDisable,
            // so a hidden icon does not react.
            EventManager.StartListening("resource", UpdateBorder);
        }

        private void OnDisable()
        {
            EventManager.StopListening("resource", UpdateBorder);
        }

        public void SetSiblingIndex(int idx)
        {
            // Moves the parent, not this object, together with the buttons object to the same
            // index, which keeps an icon and its buttons in matching order.
            transform.parent.SetSiblingIndex(idx);
            SkillButtonsObj?.transform.SetSiblingIndex(idx);
        }

        public bool IsAvailableToPurchase()
        {
            return Skill.IsAvailableToPurchase();
        }

        public bool IsUnlocked()
        {
            return Skill.IsUnlocked;
        }

        public bool HaveUpgrade => Skill.HaveUpgrade();

        private void CalcRectSize(Sprite skillSprite, out int sizeX, out int sizeY)
        {
            var rect = skillSprite.rect;
            var size = rect.size;
            // The cast comes before the doubling: a sprite rect of 32.6 by 16 pixels gives 32*2=64
            // and 16*2=32.
            sizeX = (int)size.x * 2;
            sizeY = (int)size.y * 2;
        }

        public void Deselect()
        {
            _selection.Deselect();
            _buttonsSelection?.Deselect();
        }

        public void Select()
        {
            _selection.Select();
            _buttonsSelection?.Select();
        }

        public void PrevSelect(bool active)
        {
            // Rebuilds the state, border and sprite through OnChange.
            OnChange();
        }

        public void CheckSprite()
        {
            // Does nothing until a Skill has been set.
            if (Skill == null) return;
            OnChange();
            UpdateSprite();
        }

        /// <summary>
        /// Virtual so that a subclass can keep the locked sprite for skills that are purchasable
        /// but still locked.
        /// </summary>
        protected virtual bool CouldShowSprite()
        {
            return Skill.IsAvailableToPurchase() || IsUnlocked();
        }

        /// <summary>
        /// An unlocked skill with a pending upgrade is green when that upgrade's price is
        /// affordable and red when it is not. A locked but purchasable skill is judged by its own
        /// price. In every other case, such as fully upgraded or not yet purchasable, both borders
        /// and the arrow are off.
        /// </summary>
        protected void UpdateBorder()
        {
            if (Skill == null) return;
            var availableUpgrade = Skill.SkillUpgrades.GetAvailableUpgrade();

            SetGreenBorder(false);
            SetRedBorder(false);
            if (Skill.IsUnlocked)
            {
                if (availableUpgrade != null)
                {
                    SetEnough(availableUpgrade.Price.EnoughAmount());
                }
                else
                {
                    EnoughFinish();
                }
            }
            else if (Skill.IsAvailableToPurchase())
            {
                SetEnough(Skill.Price.EnoughAmount());
            }
            else
            {
                EnoughFinish();
            }
        }

        private void InitUpgrades()
        {
            // Works out which of the three pip objects exist for this skill's upgrade count and
            // collects their UpgradeUi components in slot order. Skipped while the skill is
            // locked.
            if (!IsUnlocked()) return;
            var upgradeLength = Skill.SkillUpgrades._upgrades.Length;

            var showedUpgrades = idsUpgrades[upgradeLength];
            upgradesList.Clear();
            for (var i = 0; i < 3; i++)
            {
                var obj = upgradesAllObjs[i];
                var active = showedUpgrades.Contains(i);
                obj.SetActive(active);
                if (!active)
                    continue;
                upgradesList.Add(obj.GetComponent<UpgradeUi>());
            }
        }

        private void UpdateUpgrades()
        {
            if (!IsUnlocked()) return;
            // Counts upgrades whose IsAvailable() is false and lights that many pips from the
            // start of the list. For example, 3 collected pips and 2 such upgrades light pips 0
            // and 1.
            var length = Skill.SkillUpgrades._upgrades.Where(upgrade => !upgrade.IsAvailable()).Sum(_ => 1);
            for (var i = 0; i < upgradesList.Count; i++)
            {
                upgradesList[i].SetActive(i < length);
            }
        }

        private void SetEnough(bool enough)
        {
            SetGreenBorder(enough);
            SetRedBorder(!enough);
            // The arrow is optional and is only switched when assigned.
            if (arrow != null)
                arrow.SetActive(enough);
        }

        private void EnoughFinish()
        {
            SetGreenBorder(false);
            SetRedBorder(false);
            if (arrow != null)
                arrow.SetActive(false);
        }

        private void UpdateSprite()
        {
            var couldShowSprite = CouldShowSprite();
            // The locked sprite is used whenever CouldShowSprite is false.
            Sprite = couldShowSprite ? Skill.Sprite : _lockedSprite;
            // _skillWindow is used without a null check, so this path needs a buttons object that
            // carries a SkillWindow.
            _skillWindow.OnUpdate();

            CheckGrayscale();

            CalcRectSize(Sprite, out var sizeX, out var sizeY);
            _rectTransform.sizeDelta = new Vector2(sizeX, sizeY);
            _renderer.sprite = Sprite;

            var highlightImageSpriteSizeX = sizeX;
            var highlightImageSpriteSizeY = sizeY;

            // The highlight overlay is given the icon's exact size and sprite so the two line up.
            _highlightImage.GetComponent<RectTransform>().sizeDelta = new Vector2((highlightImageSpriteSizeX),
                (highlightImageSpriteSizeY));
            _highlightImage.sprite = Sprite;
            // Mana and upgrade pips are refreshed only when the real sprite shows. Otherwise they
            // keep whatever state they had before.
            if (couldShowSprite)
            {
                SetManaCost();
                InitUpgrades();
                UpdateUpgrades();
            }
        }

        private void SetManaCost()
        {
            var length = Skill.Cooldown.ManaCost;

            // When mana is needed, the count is clamped to 1 to 2, so a cost of 0 shows one pip
            // and a cost of 5 shows two. Otherwise the raw cost is used, and the two-slot loop
            // never shows more than two.
            if (Skill.Cooldown.NeedMana)
            {
                length = Mathf.Clamp(length, 1, 2);
            }

            for (var i = 0; i < 2; i++)
            {
                manas[i].SetActive(i < length);
            }
        }

        private void CheckGrayscale()
        {
            // Grayscale applies only to a skill that can be bought but is not yet unlocked. Null
            // puts back Unity's default UI material.
            _renderer.material = Skill.IsAvailableToPurchase() && !IsUnlocked() ? _grayScaleMaterial : null;
        }

        private void UpgradeEffect()
        {
            // Pulse effect: the icon scales to 1.3 and the highlight fades to 0.5 over 0.25s, then
            // both return to 1 and 0 over 0.35s. SetUpdate(true) runs the tweens on unscaled time,
            // so they also play while timeScale is 0.
            var sequence = DOTween.Sequence();

            sequence.Append(_renderer.transform.DOScale(1.3f, 0.25f).SetEase(Ease.OutSine).SetUpdate(true));
            sequence.Join(_highlightImage.DOFade(0.5f, 0.25f).SetEase(Ease.OutSine).SetUpdate(true));

            sequence.Append(_renderer.transform.DOScale(1f, 0.35f).SetEase(Ease.InSine).SetUpdate(true));
            sequence.Join(_highlightImage.DOFade(0f, 0.35f).SetEase(Ease.OutSine).SetUpdate(true));
            sequence.SetUpdate(true);
        }

        private void CheckUsed()
        {
            var usedSkills = Storage.Instance.DataS.SlotsState.GetUsedSkills();
            CheckPrevSelected(usedSkills);
        }

        public virtual void OnChange()
        {
            // Unlocked with an upgrade left gives Upgrade when the skill is in use, else
            // UpgradeRemove. Unlocked with none left gives Look. Locked gives Buy when
            // purchasable, else None.
            var state = SkillWindowState.None;
            if (IsUnlocked())
            {
                state = HaveUpgrade
                    ? IsUsed
                        ? SkillWindowState.Upgrade
                        : SkillWindowState.UpgradeRemove
                    : SkillWindowState.Look;
            }
            else
            {
                state = Skill.IsAvailableToPurchase()
                    ? SkillWindowState.Buy
                    : SkillWindowState.None;
            }

            // Border, buttons and window are updated before the sprite, so the window panels
            // already have their state when UpdateSprite calls OnUpdate.
            UpdateBorder();
            SetState(state);
            UpdateSprite();
        }

        protected void SetState(SkillWindowState state)
        {
            _skillButtons?.SetState(state);
            _skillWindow?.SetState(state);
        }

        public void Buy()
        {
            var success = Skill.Buy();

            // The material is refreshed right after the attempt. A failure then plays the error
            // sound, raises WrongOperation and shows the indicator, and nothing else changes.
            CheckGrayscale();

            if (!success)
            {
                SoundManager.PlaySound(SoundType.Error);
                EventManager.TriggerEvent(EventList.WrongOperation);
                _wrongOperationIndicator.Show();
                return;
            }

            BuyEffect();
            // Event name specific to each skill, for example "Skill:bought:7" for Id 7, so a
            // listener can wait for one particular skill.
            EventManager.TriggerEvent("Skill:bought:" + Skill.Id);
            SoundManager.PlaySound(SoundType.DigLightBlow);
            // Pips are built right away because the skill is now unlocked and InitUpgrades no
            // longer skips it.
            InitUpgrades();
            UpdateUpgrades();
        }

        private void BuyEffect()
        {
            // Each effect object is activated before its trigger is set, so the animator is
            // running when "play" arrives.
            foreach (var buyEffect in buyEffects)
            {
                buyEffect.gameObject.SetActive(true);
                buyEffect.SetTrigger("play");
            }

            if (buyAnim != null)
                buyAnim.SetTrigger("show");
        }

        public void BuyUpgrade()
        {
            // With no upgrade left, this returns without any sound or feedback.
            if (!Skill.HaveUpgrade()) return;
            var success = Skill.BuyUpgrade();

            if (!success)
            {
                SoundManager.PlaySound(SoundType.Error);
                EventManager.TriggerEvent(EventList.WrongOperation);
                _wrongOperationIndicator.Show();
                return;
            }

            BuyEffect();

            UpgradeEffect();
            UpdateUpgrades();
            // Raised only after a successful upgrade.
            EventManager.TriggerEvent("ManaCost");
            SoundManager.PlaySound(SoundType.DigLightBlow);
        }

        public void CheckPrevSelected(IEnumerable<int> usedSkills)
        {
            PrevSelect(usedSkills.Contains(SkillId));
        }

        public void OnClick()
        {
            _skillWindow.OnClick();
        }

        public void OnUnClick()
        {
            _skillWindow.OnUnClick();
        }

        private void SetGreenBorder(bool enough)
        {
            _greenBorder.SetActive(enough);
        }

        private void SetRedBorder(bool enough)
        {
            _redBorder.SetActive(enough);
        }

        /// <summary>
        /// Explicit implementation that exposes the component's transform through the interface.
        /// </summary>
        Transform ISkillSetupEl.transform => transform;
    }
}
