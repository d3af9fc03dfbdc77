/*
 * Shows a horizontal row of romancing elements and a detail area for the selected one. The detail
 * area holds a name label, a localized prompt when found items outnumber presented ones, a row of
 * item icons and a character portrait. When an element is not visible, its icons use the question
 * sprite at double size, the name and prompt are hidden, and a placeholder object replaces the
 * portrait. Init caches the RectTransforms it needs, and Activate calls OnSelect(0) so the detail
 * area is refilled from current counts each time the window opens.
 */
using System;
using WELSANIA.Core;
using WELSANIA.Core.Selector;
using LordAmbermaze.CellHighlight;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Armors
{
    public class RomancingWindow : MonoBehaviour, IWindowElement
    {
        [SerializeField] private RectTransform moveTransform;
        
        [SerializeField] private GameObject highlight;
        
        [SerializeField] private RomancingElement[] romancingElements;

        public RectTransform RectTransform => moveTransform;
        public GameObject highlightObj => highlight;

        public Image[] charItemsImages;
        public Image charImage;
        private RectTransform charImageRect;

        public Sprite question;
        
        public GameObject questionChar;

        private RectTransform[] charItemsImagesRec;
        
        public IListSelector _listSelector;
        public ISelectorInput _selectorInput;
        
        public TextMeshProUGUI _textMesh;
        public TextMeshProUGUI _nameTextMesh;

        private Animator _anim;
        
        /// <summary>
        /// Guards Init so that Start and Activate can both call it and the caching still happens
        /// once.
        /// </summary>
        internal bool _init;
        /// <summary>
        /// Localization key for the present prompt; it is translated with the localized person name
        /// as its argument.
        /// </summary>
        private string presentText = "RomancingNeedGivePresent";
        /// <summary>
        /// Half-gray tint at 40% alpha, used for icons whose items have not been found yet.
        /// </summary>
        private Color disabled = new(.5f, .5f, .5f, 0.4f);
        
        private void Start() => Init();
        
        private void Init()
        {
            if (_init) return;
            _init = true;
            _anim = GetComponent<Animator>();
            _listSelector = new ListSelector(romancingElements.Length);
            _selectorInput = new HorizontalListSelectorInput(_listSelector, OnSelect, OnClick);
            charItemsImagesRec = new RectTransform[charItemsImages.Length];
            for (var i = 0; i < charItemsImages.Length; i++)
            {
                charItemsImagesRec[i] = charItemsImages[i].GetComponent<RectTransform>();
            }
            charImageRect = charImage.GetComponent<RectTransform>();
        }
        
        private void OnSelect(int selectedId)
        {
            for (var i = 0; i < romancingElements.Length; i++)
            {
                romancingElements[i].SetSelection(i == selectedId);
            }
            var selectedElement = romancingElements[selectedId];
            var isVisible = selectedElement.IsVisible();
            var foundItemsCount = selectedElement.FoundItems();
            var presentedItemsCount = selectedElement.PresentedItems();
            // The prompt text is only rewritten when a present is pending. Otherwise the label is
            // hidden below and keeps whatever text it had before.
            if (foundItemsCount > presentedItemsCount)
            {
                _textMesh.text = GetPresentText(selectedElement);
                _textMesh.font = MultiLocalization.Instance.getCurrentFont();
            }
            _nameTextMesh.text = GetPersonName(selectedElement);
            _nameTextMesh.font = MultiLocalization.Instance.getCurrentFont();
            _textMesh.gameObject.SetActive(foundItemsCount > presentedItemsCount && isVisible);
            _nameTextMesh.gameObject.SetActive(isVisible);
            var sprite = isVisible ? selectedElement.sprite : question;
            // Icon size comes from the sprite that is actually shown, so a hidden element is sized
            // from the question sprite.
            Utils.CalcRectSize(sprite, out var w, out var h);
            // The question sprite is drawn at twice its calculated size.
            var mult = isVisible ? 1 : 2;
            var deltaSize = new Vector2(w, h) * mult;
            for (var i = 0; i < charItemsImages.Length; i++)
            {
                charItemsImages[i].sprite = sprite;
                // Example: with 3 items found, 1 presented and 5 icons on a visible element, icons
                // 0 to 2 are white and icons 3 and 4 are tinted gray. On a hidden element every
                // icon stays white.
                charItemsImages[i].color = (i < foundItemsCount || !isVisible) ? Color.white : disabled;
                charItemsImagesRec[i].sizeDelta = deltaSize;
                // Continuing the example, only icons 1 and 2 blink, because they are found but not
                // yet presented. Each icon image needs a BlinkUIElement component.
                charItemsImages[i].GetComponent<BlinkUIElement>().enabled = i < foundItemsCount && i >= presentedItemsCount && isVisible;
            }
            
            questionChar.SetActive(!isVisible);
            charImage.gameObject.SetActive(isVisible);
            // The portrait is sized and assigned even while hidden, so it is ready once the
            // element becomes visible.
            Utils.CalcRectSize(selectedElement.charSprite, out var charW, out var charH);
            // The portrait is displayed at half its calculated size.
            charImageRect.sizeDelta = new Vector2(charW, charH) / 2;
            charImage.sprite = selectedElement.charSprite;
        }
        
        private string GetPresentText(RomancingElement selectedElement)
        {
            var personName = KeyMultiLocalization.tr(selectedElement.PersonName, "UI");
            // The name is translated first and then passed in as the format argument of the prompt
            // key.
            return KeyMultiLocalization.tr(presentText, new[] { personName }, "UI");
        }
        
        private string GetPersonName(RomancingElement selectedElement)
        {
            return KeyMultiLocalization.tr(selectedElement.PersonName, "UI");
        }

        private void OnClick(int selectedId)
        {
            
        }

        /// <summary>
        /// If use-item and Back are both pressed in the same frame, deactivate is invoked twice.
        /// </summary>
        public void CustomUpdate(bool useItemPressed, Action deactivate)
        {
            _selectorInput.CustomUpdate();
            if (useItemPressed) deactivate.Invoke();
            if (ButtonWrap.GetButtonDown(CommonButtons.Back) || ButtonWrap.GetButtonDown(CommonButtons.Exit)) deactivate.Invoke();
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void Deactivate()
        {
            _anim.SetBool("show", false);
            _anim.SetBool("open", false);
        }

        public void Activate()
        {
            Init();
            // Reselecting index 0 on each activation repaints the detail area with the latest
            // found and presented counts.
            OnSelect(0);
            _anim.SetBool("show", true);
        }

        public void Hide()
        {
            Deactivate();
        }

        public void AnimActivate()
        {
            _anim.SetBool("show", true);
        }

        public void OpenWindow()
        {
            _anim.SetBool("open", true);
        }
    }
}
