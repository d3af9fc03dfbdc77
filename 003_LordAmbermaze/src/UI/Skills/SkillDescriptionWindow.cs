/*
 * Shows a skill's name, two descriptions and sprite, with no price or affordability colouring.
 * Init binds the Skill, subscribes to its OnDescriptionChange, fills the text, hides the window
 * and sizes the sprite. After that, the text changes only through that event. Enable and Disable
 * toggle the _window object.
 */
using LordAmbermaze.Player.Skills;
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;

namespace LordAmbermaze.UI.Skills
{
    public class SkillDescriptionWindow : MonoBehaviour, ISkillWindow
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI _textMesh;
        [SerializeField]
        private TMPro.TextMeshProUGUI _skillSecondDescription;
        [SerializeField]
        private TMPro.TextMeshProUGUI _skillName;
        [SerializeField]
        private Transform _window;
        [SerializeField]
        private Image skillImage;

        private VerticalLayoutGroup _verticalLayoutGroup;
        private Skill _skill;
        private string _description;
        private bool _disabled;

        /// <summary>
        /// OnDescChange is called directly because the event fires only on later changes. The
        /// window is hidden before the sprite is set, so the image is prepared while closed.
        /// </summary>
        public void Init(Skill skill)
        {
            _description = skill.Description;
            _skill = skill;
            _skill.OnDescriptionChange += OnDescChange;
            OnDescChange();
            Disable();
            SetSprite();
        }

        private void SetSprite()
        {
            // Does nothing when no image is wired. Otherwise the RectTransform is sized with
            // Utils.CalcRectSize before the sprite is assigned.
            if (skillImage == null) return;
            var imageRectTransform = skillImage.GetComponent<RectTransform>();
            var sprite = _skill.Sprite;
            Utils.CalcRectSize(sprite, out int width, out int height);
            imageRectTransform.sizeDelta = new Vector2(width, height);
            skillImage.sprite = sprite;
        }

        /// <summary>
        /// Re-reads the current font from MultiLocalization on every change, so text added after a
        /// language switch uses the matching font. The name label is optional.
        /// </summary>
        private void OnDescChange()
        {
            _textMesh.text = _skill.Description;
            _textMesh.font = MultiLocalization.Instance.getCurrentFont();
            
            _skillSecondDescription.text = _skill.SecondDescription;
            _skillSecondDescription.font = MultiLocalization.Instance.getCurrentFont();

            if (_skillName != null)
            {
                _skillName.text = _skill.Name;
                _skillName.font = MultiLocalization.Instance.getCurrentFont();
            }
        }

        /// <summary>
        /// Unlike the buy window, this does not refresh the text before showing it; the text stays
        /// as the last description event left it.
        /// </summary>
        public void Enable()
        {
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
    }
}
