/*
 * Panel for one armor category, chosen by the serialized armor type, that shows the worn armor's
 * icon and description, or a placeholder when the category is empty. Setup happens lazily in Init
 * on the first Refresh, which builds the pagination and a horizontal list selector. The selector's
 * selection callback replaces the worn armor and redraws. The owner must call CustomUpdate to feed
 * input to the selector, and OnSelect and OnDeselect toggle the highlight frame. A locale change
 * while enabled redraws the panel so the text and font follow the new language.
 */
using LordAmbermaze.Player.Armors;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Armors
{
    public class ArmorPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject dummyContainer;

        [SerializeField]
        private GameObject iconContainer;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Core.ArmorType ArmorType;

        [SerializeField]
        private TextMeshProUGUI _textMesh;

        [SerializeField]
        private GameObject frame;

        private Pagination _pagination;
        private ArmorManager _armorManager;
        private ArmorCategory _armorCategory;
        private RectTransform _imageRectTransform;

        private bool _initialized = false;

        public WELSANIA.Core.Selector.IListSelector _listSelector;
        public WELSANIA.Core.Selector.ISelectorInput _selectorInput;
        
        private void Init()
        {
            if (_initialized)
                return;

            // The flag is set before the work because OnSelect(0) at the end calls Refresh, which
            // calls Init again and must return early.
            _initialized = true;
            _armorManager = Player.State.GameMaster.PlayerSystem.ArmorManager;
            _imageRectTransform = icon.GetComponent<RectTransform>();
            // First throws if no category has this panel's armor type.
            _armorCategory = _armorManager.ArmorCategories.First(category => category.ArmorType == ArmorType);
            _pagination = GetComponentInChildren<Pagination>();
            _pagination.Init(_armorCategory.ArmorsList.Count);

            _listSelector = new WELSANIA.Core.Selector.ListSelector(_armorCategory.ArmorsList.Count);
            _selectorInput = new WELSANIA.Core.Selector.HorizontalListSelectorInput(_listSelector, OnSelect, OnClick);
            OnSelect(0);
        }

        /// <summary>
        /// Needs Init to have run, because the selector and pagination exist only afterwards; it
        /// resizes them to the category's current armor count.
        /// </summary>
        internal void Setup()
        {
            _listSelector.ChangeAmount(_armorCategory.ArmorsList.Count);
            _listSelector.Refresh();
            _pagination.UpdateAmount(_armorCategory.ArmorsList.Count);
        }

        private void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }
        private void OnLanguageChanged(Locale locale)
        {
            Refresh();
        }



        public void CustomUpdate()
        {
            // Before Init the selector input is null, so the call does nothing.
            _selectorInput?.CustomUpdate();
        }



        /// <summary>
        /// Callback for the list selector; the parameterless OnSelect overload below only shows the
        /// frame.
        /// </summary>
        private void OnSelect(int selectedId)
        {
            _armorCategory.ReplaceArmor(selectedId);
            _pagination.SetActive(selectedId);
            Refresh();
        }

        internal void OnDeselect()
        {
            SetActive(false);
        }


        internal void OnSelect()
        {
            SetActive(true);
        }

        private void SetActive(bool active)
        {
            frame.SetActive(active);
        }

        private void OnClick(int selectedId)
        {
        }
        /// <summary>
        /// Shows the sprite at twice its pixel size; the cast applies before doubling, so a 16.5 by
        /// 24 rect gives 32 by 48.
        /// </summary>
        private void CalcRectSize(Sprite skillSprite, out int sizeX, out int sizeY)
        {
            var rect = skillSprite.rect;
            sizeX = (int)rect.size.x * 2;
            sizeY = (int)rect.size.y * 2;
        }


        internal void Refresh()
        {
            Init();
            if(_armorCategory.ArmorsList.Count > 0)
            {
                SetDummy(false);
                Armor armor = _armorCategory.WearedArmor;
                _textMesh.text = armor.Description;
                // The font is read again on each refresh, so a language change also swaps the
                // font.
                _textMesh.font =MultiLocalization.Instance.getCurrentFont();
                icon.sprite = armor.Sprite;
                CalcRectSize(icon.sprite, out var sizeX, out var sizeY);
                _imageRectTransform.sizeDelta = new Vector2(sizeX, sizeY);
            }
            else
            {
                SetDummy(true);
            }
        }

        private void SetDummy(bool active)
        {
            dummyContainer.SetActive(active);
            iconContainer.SetActive(!active);
        }
    }
}
