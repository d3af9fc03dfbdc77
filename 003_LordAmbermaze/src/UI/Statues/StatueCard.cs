/*
 * Shows one statue card: its sprite or a placeholder, a localized description, prices, bought and
 * blocked markers, a highlight and action buttons. SetStatue stores the statue and its config,
 * lazily runs Init, and then picks the real sprite only once the statue is found. It also toggles
 * the markers, passes the prices and clickability to StatuePrices, and sizes the image. Translate
 * runs on enable, on every locale change and on each bind. Buy spends every price, registers the
 * statue, broadcasts StatuesChange, rebinds the card to refresh it and claims the statue's
 * rewards.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using MessagePack;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Statues
{
    public class StatueCard : MonoBehaviour
    {
        [SerializeField]
        private GameObject highlight;
        [SerializeField]
        private GameObject _actionButton;
        [SerializeField]
        private GameObject _actionButtonActive;
        [SerializeField]
        private GameObject _actionButtonBuilded;
        [SerializeField]
        private GameObject _approveObj;
        [SerializeField]
        private GameObject _boughtObj;
        [SerializeField]
        private GameObject _blockedObj;
        [SerializeField]
        private Sprite _defaultSrpite;
        public TMPro.TextMeshProUGUI Description;
        public Image Image;
        public Player.Statues.Statue Statue { get; private set; }
        private RectTransform _imageRectTransform;
        private StatuePrices _price;
        private Player.Statues.StatueConfig config;
        private bool _init;

        void Awake()
        {
            // Init is guarded by _init, so either Awake or SetStatue may run first and the setup
            // still happens once.
            Init();
        }

        void OnEnable()
        {
            // The description is translated again on enable, because the locale may have changed
            // while the card was disabled and the handler was detached.
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
            Translate();
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged(Locale locale)
        {
            Translate();
        }

        /// <summary>
        /// With no config, or when NeedFind is false, the statue counts as opened. Otherwise it
        /// needs the flag "Statue:lock:&lt;Id&gt;" to equal 1. Example: a statue with Id 7 and
        /// NeedFind true opens only once Statue:lock:7 is 1.
        /// </summary>
        private bool IsStatueOpened()
        {
            if (config == null) return true;
            if (!config.NeedFind) return true;
            return new Condition(StorageType.Flag, "Statue:lock:" + config.Id, 1, comparators.equal).Test() && config.NeedFind;
        }

        /// <summary>
        /// A null or empty BlockCondition means not blocked; otherwise the result is Condition.Test
        /// over the whole array.
        /// </summary>
        private bool IsStatueBlocked()
        {
            if (config == null) return false;
            if (config.BlockCondition == null || config.BlockCondition.Length == 0) return false;
            return Condition.Test(config.BlockCondition);
        }

        /// <summary>
        /// Caches the image RectTransform and the optional StatuePrices child. The later ?. calls
        /// on _price allow cards that have no prices child.
        /// </summary>
        void Init()
        {
            if (_init) return;
            _init = true;
            _imageRectTransform = Image.transform.GetComponent<RectTransform>();
            _price =  GetComponentInChildren<StatuePrices>();
            _price?.Init();
        }

        /// <summary>
        /// Init must run before the sprite sizing at the end, which uses _imageRectTransform. The
        /// sprite is chosen first, so CalcRectSize sizes whichever sprite is actually shown: the
        /// config sprite or _defaultSrpite.
        /// </summary>
        internal void SetStatue(Player.Statues.Statue statue)
        {
            Statue = statue;
            config = statue.Conf;
            Init();
            Translate();

            if (IsStatueOpened())
            {
                Image.sprite = config.Sprite;
            }
            else
            {
                Image.sprite = _defaultSrpite;
            }

            _boughtObj.SetActive(statue.Bought);
            _blockedObj.SetActive(IsStatueBlocked());

            _price?.UpdatePrices(config.Prices, CouldClick());

            Utils.CalcRectSize(Image.sprite, out int width, out int height);
            _imageRectTransform.sizeDelta = new Vector2(width, height);
        }

        /// <summary>
        /// Returns early until a statue is bound. The key is looked up in the "UI" table, and
        /// SmartFormat fills it with the converted DescriptionParams. Unopened statues get an empty
        /// description, so nothing is revealed before they are found.
        /// </summary>
        private void Translate()
        {
            if (config == null) return;

            string str = KeyMultiLocalization.tr(config.Description, "UI");
            var args = Utils.ConvertParams(config.DescriptionParams);
            Description.text = IsStatueOpened() ? SmartFormat.Smart.Format(str, args) : "";
            Description.font = MultiLocalization.Instance.getCurrentFont();
        }

        /// <summary>
        /// Selected and bought shows _actionButton and hides the active variant. Otherwise
        /// _actionButtonActive is shown, and _actionButton appears only when the card is both
        /// selected and clickable. The button logic is skipped on cards without an _actionButton.
        /// </summary>
        internal void SetSelection(bool active)
        {
            highlight.SetActive(active);
            if (_actionButton != null)
            {
                if (active && Statue.Bought)
                {
                    _actionButtonActive.SetActive(false);
                    _actionButton.SetActive(active);
                }
                else
                {
                    _actionButtonActive.SetActive(true);
                    _actionButton.SetActive(CouldClick() ? active : false);
                }
            }
        }

        /// <summary>
        /// Swaps the action button for the approve object while confirming, and back when active is
        /// false.
        /// </summary>
        internal void OnClick(bool active)
        {
            _approveObj.SetActive(active);
            _actionButton.SetActive(!active);
        }

        /// <summary>
        /// Every price is checked before any is spent, so a purchase never spends part of its cost.
        /// The StatuesChange event reaches StatueCardsPanel, which rebinds its cards. SetStatue
        /// then refreshes this card's own bought marker and buttons. A failed purchase plays a deny
        /// sound and raises WrongOperation instead.
        /// </summary>
        internal void Buy()
        {
            if(EnoughAmount())
            {
                foreach(var p in config.Prices)
                {
                    p.Spend();
                }
                Player.State.GameMaster.PlayerSystem.StatuesManager.AddStatue(Statue);
                EventManager.TriggerEvent(EventList.StatuesChange);
                SetStatue(Statue);
                Reward.Claim(Statue.Conf.Rewards);
                SoundManager.PlaySound(SoundType.Ait_Buy, 0, true, 0, 0, SoundGroup.Default);
            }
            else
            {
                SoundManager.PlaySound(SoundType.FX_Deny, 0, true, 0, 0, SoundGroup.Default);
                EventManager.TriggerEvent(EventList.WrongOperation);
            }
        }

        internal bool EnoughAmount()
        {
            // All over an empty Prices array returns true, so a statue with no prices counts as
            // affordable.
            return config.Prices.All(price => price.EnoughAmount());
        }

        internal bool CouldClick()
        {
            // Clickable only when the statue is not bought, not flagged Hiiden, opened and not
            // blocked.
            return !Statue.Bought && !Statue.Conf.Hiiden && IsStatueOpened() && !IsStatueBlocked();
        }
    }

}
