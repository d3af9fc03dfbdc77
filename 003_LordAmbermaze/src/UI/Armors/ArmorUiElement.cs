/*
 * List entry for one armor: it shows the armor's sprite at twice its pixel size, a localized
 * description and a durability bar. Init binds the armor and subscribes to its use event, and
 * OnEnable and OnDisable then add and remove that subscription while the element is shown. Each
 * use shakes the armor transform, flashes the highlight image and sets the bar from the armor's
 * current durability. SetSelection, SetButton and CompareTo let the owning list mark, configure
 * and sort entries.
 */
using System;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.UI.ProgressBar;
using LordAmbermaze.UI.Toggles;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Armors
{
    public class ArmorUiElement : MonoBehaviour
    {
        private IProgressBar _progressBar;
        private IToggle _toggle;
        [SerializeField] private Image _highlightImage;

        private Color _initColor;

        [SerializeField]
        private bool snapping = false;
        [SerializeField]
        private Transform _armorTransform;
        [SerializeField]
        private float duration  = 0.1f;
        [SerializeField]
        private float strentch = 1.0f;
        [SerializeField]
        private float randomness = 90.0f;
        [SerializeField]
        private int vibro = 10;
        [SerializeField]
        private bool fadeOut = true;

        [SerializeField]
        private GameObject _button;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private TextMeshProUGUI _textMesh;

        public Player.Armors.Armor Armor;

        private RectTransform _imageRectTransform;
        
        void Awake()
        {
            _toggle = GetComponent<IToggle>();
            _progressBar = GetComponentInChildren<IProgressBar>();
            // The bar stays hidden until Init supplies an armor.
            _progressBar.SetVisibility(visibility: false);
            _imageRectTransform = _image.GetComponent<RectTransform>();
        }

        public void Init(Player.Armors.Armor currentArmor)
        {
            Armor = currentArmor;
            SubscribeChanges(currentArmor);
            _image.sprite = currentArmor.Sprite;
            CalcRectSize(_image.sprite, out var sizeX, out var sizeY);
            _imageRectTransform.sizeDelta = new Vector2(sizeX, sizeY);
            _textMesh.text = KeyMultiLocalization.tr(currentArmor.Description, "Main");
            _textMesh.font = MultiLocalization.Instance.getCurrentFont();
            _progressBar.SetVisibility(visibility: true);
            // The image color is recorded after the sprite is assigned.
            _initColor = _image.color;
        }
        
        private void CalcRectSize(Sprite skillSprite, out int sizeX, out int sizeY)
        {
            var rect = skillSprite.rect;
            sizeX = (int)rect.size.x * 2;
            sizeY = (int)rect.size.y * 2;
        }


        public void Block()
        {
            if (_highlightImage == null) return;
            // Fades the highlight to alpha 0.2 over 0.2 seconds, then back to 0 over 0.2 seconds;
            // SetLink kills the tween when the highlight object is destroyed.
            _highlightImage.DOFade(0.2f, 0.2f).OnComplete(() =>  _highlightImage.DOFade(0f, 0.2f)).SetLink(_highlightImage.gameObject);
        }

        private void SubscribeChanges(Player.Armors.Armor armor)
        {
            // A null armor is neither subscribed nor shown on the bar.
            if (armor is null) return;

            armor.OnUseAction += UpdateProgress;
            _progressBar.Init(armor.Durability, armor.MaxDurability);
        }

        private void OnEnable()
        {
            // On the first enable Init has not run yet and subscribes itself.
            if (Armor is null) return;
            Armor.OnUseAction += UpdateProgress;
        }

        private void OnDisable()
        {
            // Armor is null here if Init has not run or was given a null armor.
            if (Armor is null) return;
            Armor.OnUseAction -= UpdateProgress;
        }

        private void UpdateProgress()
        {
            // With the defaults the shake lasts 0.1 seconds at strength 1, vibrato 10 and
            // randomness 90; when it completes, the transform is put back at local zero so no
            // offset is left behind.
            _armorTransform.DOShakePosition(duration, strentch, vibro, randomness,
                    snapping, fadeOut).OnComplete(
                () =>
                {
                    _armorTransform.localPosition = Vector3.zero;
                });

            Block();
            _progressBar.SetValue(Armor.Durability, Armor.MaxDurability);
        }


        public void SetSelection(bool selected)
        {
            _toggle.Set(selected);
            // Only the selected entry shows its description text.
            _textMesh.enabled = selected;
        }

        public int CompareTo(ArmorUiElement armorElement)
        {
            // Ordering is whatever Armor.CompareTo defines; the class itself does not implement
            // IComparable.
            return Armor.CompareTo(armorElement.Armor);
        }  
        
        internal void SetButton(bool active)
        {
            _button.SetActive(active);
        }
    }
}
