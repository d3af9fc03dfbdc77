/*
 * Shows a skill the player can buy: its name, two descriptions, sprite and price, with the price
 * label tinted green when the skill or its next upgrade is affordable and red otherwise. Init or
 * SetSkill binds a Skill and subscribes to its OnDescriptionChange, so the text refreshes whenever
 * the skill's descriptions change. The price colour is recomputed on OnEnable, on SetSkill and
 * through OnUpdate. Init leaves the window hidden, and Enable refreshes the text before showing
 * it. OnClick and OnUnClick hide and then restore a serialized set of objects.
 */
using WELSANIA.Core;
using LordAmbermaze.Player.Skills;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Skills
{
    public class SkillBuyDescriptionWindow : MonoBehaviour, ISkillWindow
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI _priceText;
        [SerializeField]
        private Image skillImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI _skillDescription;
        [SerializeField]
        private TMPro.TextMeshProUGUI _skillSecondDescription;
        [SerializeField]
        private TMPro.TextMeshProUGUI _price;
        [SerializeField]
        private TMPro.TextMeshProUGUI _skillName;
        [SerializeField]
        private Transform _window;
        [SerializeField]
        private Color _greenColor;
        [SerializeField]
        private Color _redColor;
        [SerializeField]
        private Color _commonColor;
        /// <summary>
        /// Objects hidden by OnClick and shown again by OnUnClick.
        /// </summary>
        [SerializeField]
        private GameObject[] disableOnClicks;

        private VerticalLayoutGroup _verticalLayoutGroup;
        private Skill _skill;
        private string _description;
        private bool _disabled;

        /// <summary>
        /// Binds the skill and then hides the window, so it starts closed whatever its scene state.
        /// To rebind later, use SetSkill, which first detaches the previous skill's handler.
        /// </summary>
        public void Init(Skill skill)
        {
            Setup(skill);
            Disable();
        }

        /// <summary>
        /// The subscription comes before the direct OnDescChange call, so the text is filled now
        /// and again on every later change. The price is formatted with InvariantCulture, so its
        /// digits do not depend on the device's current culture.
        /// </summary>
        private void Setup(Skill skill)
        {
            _skill = skill;
            _description = skill.Description;
            _skill.OnDescriptionChange += OnDescChange;
            OnDescChange();
            _price.text = skill.Price.GetAmount().ToString(System.Globalization.CultureInfo.InvariantCulture);
            _price.font = MultiLocalization.Instance.getCurrentFont();
            SetSprite();  
        }

        /// <summary>
        /// Does nothing when no image is wired. The rect is sized from Utils.CalcRectSize for the
        /// new sprite before the sprite is assigned.
        /// </summary>
        private void SetSprite()
        {
            if (skillImage == null) return;
            var imageRectTransform = skillImage.GetComponent<RectTransform>();
            var sprite = _skill.Sprite;
            Utils.CalcRectSize(sprite, out int width, out int height);
            imageRectTransform.sizeDelta = new Vector2(width, height);
            skillImage.sprite = sprite;
        }

        /// <summary>
        /// Unsubscribes from the old skill first; otherwise description changes on that skill would
        /// keep overwriting this window's text. UpdateColor is called explicitly because OnEnable
        /// does not run again on an already active window.
        /// </summary>
        public void SetSkill(Skill skill)
        {
            if (_skill != null)
                _skill.OnDescriptionChange -= OnDescChange;
            Setup(skill);
            UpdateColor();
        }

        /// <summary>
        /// Requires a bound skill, because GetColor reads _skill.
        /// </summary>
        private void OnEnable()
        {
            UpdateColor();
        }

        private void UpdateColor()
        {
            var color = GetColor();
            _priceText.color = color;
        }

        /// <summary>
        /// For an unlocked skill, the colour follows whether its available upgrade is affordable,
        /// and no upgrade means red. For a locked skill, it follows the skill's own price, but only
        /// while the skill is available to purchase. Example: a locked skill that is not
        /// purchasable, or an unlocked skill with no upgrade, gives _redColor. A purchasable locked
        /// skill whose Price.EnoughAmount() is true gives _greenColor.
        /// </summary>
        private Color GetColor()
        {
            SkillUpgrade upgrade = _skill.GetAvailableUpgrade();

            bool enoughAmount = false;
            if (_skill.IsUnlocked)
            {
                if (upgrade != null)
                    enoughAmount = upgrade.Price.EnoughAmount();
            }
            else if (_skill.IsAvailableToPurchase())
                enoughAmount = _skill.Price.EnoughAmount();

            return enoughAmount ? _greenColor : _redColor;
        }

        private void OnDescChange()
        {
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

        /// <summary>
        /// Refreshes the text and font before showing, so anything that changed while the window
        /// was hidden is picked up.
        /// </summary>
        public void Enable()
        {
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

        internal void OnUpdate()
        {
            UpdateColor();
        }

        public void OnClick()
        {
            foreach (var g in disableOnClicks)
            {
                g.SetActive(false);
            }
        }

        public void OnUnClick()
        {
            foreach (var g in disableOnClicks)
            {
                g.SetActive(true);
            }
        }
    }
}
