/*
 * Fills a panel that describes a skill's next upgrade: name, descriptions, localized upgrade text
 * and price. The price is green or red depending on affordability, and takes the common color when
 * no upgrade remains. The panel listens to the skill's OnDescriptionChange and to locale changes,
 * and re-applies text and the current font when either fires. CheckUpgrade caches the pending
 * upgrade and rebuilds the upgrade text only when that upgrade changes. SkillWindow switches its
 * visibility through SetActive and forwards clicks, which hide or restore the disableOnClicks
 * objects.
 */
using System;
using System.Globalization;
using WELSANIA.Core;
using LordAmbermaze.Player.Skills;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using static UnityEngine.Localization.Settings.LocalizationSettings;
using Color = UnityEngine.Color;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;

namespace LordAmbermaze.UI.Skills
{
    public class SkillUpgradeDescriptionWindow : MonoBehaviour, ISkillWindow
    {
        [SerializeField] private TextMeshProUGUI _priceText;
        [SerializeField] private TextMeshProUGUI _skillDescription;
        [SerializeField] private TextMeshProUGUI _skillSecondDescription;
        [SerializeField] private TextMeshProUGUI _upgradeText;
        [SerializeField] private Image skillImage;
        [SerializeField] private TextMeshProUGUI _skillName;
        [SerializeField] private Transform _window;
        [SerializeField] private Color _greenColor;
        [SerializeField] private Color _redColor;
        [SerializeField] private Color _commonColor;
        [SerializeField] private GameObject[] disableOnClicks;

        private VerticalLayoutGroup _verticalLayoutGroup;
        
        private string _description;

        private Skill _skill;
        private SkillUpgrade _upgrade;
        private bool _disabled;

        /// <summary>
        /// Fills every field for the first skill, then hides the panel until SkillWindow activates
        /// it for an Upgrade or UpgradeRemove state.
        /// </summary>
        public void Init(Skill skill)
        {
            Setup(skill);
            Disable();
        }

        private void Setup(Skill skill)
        {
            _skill = skill;
            // SetSkill removes this handler from the previous skill.
            _skill.OnDescriptionChange += OnDescChange;
            OnDescChange();

            _verticalLayoutGroup = _window.GetComponent<VerticalLayoutGroup>();
            CheckUpgrade();
            SetSprite();
        }

        private void SetSprite()
        {
            // The skill image is optional; without it, no sprite is set.
            if (skillImage == null)
                return;
            var rect = skillImage.GetComponent<RectTransform>();
            var skillSprite = _skill.Sprite;
            Utils.CalcRectSize(skillSprite, out var sizeX, out var sizeY);
            rect.sizeDelta = new Vector2(sizeX, sizeY);

            skillImage.sprite = skillSprite;
        }

        public void SetSkill(Skill skill)
        {
            // Detaches from the old skill so that its description changes stop rewriting this
            // panel.
            if (_skill != null)
                _skill.OnDescriptionChange -= OnDescChange;
            _skill = skill;
            CheckUpgrade();
            OnDescChange();
            UpdateColor();
            SetSprite();
        }

        private void OnEnable()
        {
            UpdateColor();
            // The handler is added here and removed in OnDisable. Calling it once right away
            // applies the current locale's fonts and text.
            SelectedLocaleChanged += OnLanguageChanged;
            OnLanguageChanged(SelectedLocale);
        }

        private void UpdateColor()
        {
            var color = GetColor();
            _priceText.color = color;
        }

        private void OnDescChange()
        {
            UpdateColor();
            _skillDescription.text = _skill.Description;
            _skillDescription.font = MultiLocalization.Instance.getCurrentFont();
            _skillSecondDescription.text = _skill.SecondDescription;
            _skillSecondDescription.font = MultiLocalization.Instance.getCurrentFont();
            if (_skillName != null)
            {
                _skillName.text = _skill.Name;
                _skillName.font = MultiLocalization.Instance.getCurrentFont();
            }
        }

        private Color GetColor()
        {
            // No pending upgrade gives the common color. A pending upgrade gives green if its
            // price is affordable, otherwise red.
            var availableUpgrade = _skill.GetAvailableUpgrade();
            if (availableUpgrade != null)
                return availableUpgrade.Price.EnoughAmount() ? _greenColor : _redColor;

            return _commonColor;
        }

        public void CheckUpgrade()
        {
            var availableUpgrade = _skill.GetAvailableUpgrade();
            // Reference comparison: the text is rebuilt only when a different upgrade, or null, is
            // now pending, for example right after one is bought.
            if (_upgrade == availableUpgrade) return;

            _upgrade = availableUpgrade;
            OnChange();
        }

        private void OnDisable()
        {
            SelectedLocaleChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged(Locale locale)
        {
            OnChange();
        }

        private void OnChange()
        {
            // Fonts are applied before the null check, so they update even when no upgrade
            // remains. Text and price are set only for a pending upgrade, so a fully upgraded
            // skill keeps its last values.
            _upgradeText.font = MultiLocalization.Instance.getCurrentFont();
            _priceText.font = MultiLocalization.Instance.getCurrentFont();
            _skillDescription.font = MultiLocalization.Instance.getCurrentFont();
            _skillSecondDescription.font = MultiLocalization.Instance.getCurrentFont();
            if (_skillName != null)
                _skillName.font = MultiLocalization.Instance.getCurrentFont();
            if (_upgrade == null) return;
            _upgradeText.text =KeyMultiLocalization.tr(_upgrade.UpgradeDescription,_upgrade.UpgradeDescriptionParams,"UI");
            
            // Formatted with the invariant culture so the number does not follow the system's
            // regional format.
            _priceText.text = _upgrade.Price.GetAmount().ToString(CultureInfo.InvariantCulture);
        }
        
        internal void OnUpdate()
        {
            // Reached from the icon's sprite refresh through SkillWindow.OnUpdate; it only
            // re-colors the price.
            UpdateColor();
        }

        public void Enable()
        {
            // Description text and fonts are refreshed before the panel is shown.
            OnDescChange();
            _window.gameObject.SetActive(true);    
        }

        public void Disable()
        {
            _window.gameObject.SetActive(false);
        }

        public void SetActive(bool active)
        {
            _window.gameObject.SetActive(active);
        }

        public void OnClick()
        {
            // Hides the disableOnClicks objects while the icon is pressed; OnUnClick shows all of
            // them again.
            foreach (var disableOnClick in disableOnClicks)
            {
                disableOnClick.SetActive(false);
            }
        }
        public void OnUnClick()
        {
            foreach (var disableOnClick in disableOnClicks)
            {
                disableOnClick.SetActive(true);
            }
        }
    }
}
