/*
 * Runs the pause and settings menu. Opening it freezes game time and raises a shared block;
 * closing it restores time, drops the block, hides the change marker and saves mix levels. Each
 * frame, Update does nothing while any of several blockers is raised. Otherwise it routes Exit,
 * Back, Use and Jump presses to the back-to-menu confirmer, to page switching or to closing, and
 * passes the rest to HandleInput and the current item. select_page swaps the visible page and its
 * items array and always ends in selectId, which marks as selected the item whose Id equals
 * selectedId. cur_page is null after Deactivate, so selectId needs Activate or select_page to run
 * first.
 */
using System.Linq;
using WELSANIA.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using WELSANIA.Menu;

namespace WELSANIA.Menu
{
    public class SettingsMenuManager2 : MonoBehaviour, ISettingsMenuManager
    {
        /// <summary>
        /// Root object, shown by Activate and hidden by Deactivate.
        /// </summary>
        [SerializeField] GameObject settingsObj;
        [SerializeField] AudioMixerSnapshot paused;
        [SerializeField] AudioMixerSnapshot unpaused;
        [SerializeField] SettingsPage[] pages;
        [SerializeField] UnityEvent onActivateEvent_;
        [SerializeField] UnityEvent onDeactivateEvent_;
        /// <summary>
        /// When true, Update never opens the menu on Exit, so it opens only when Activate is called
        /// directly.
        /// </summary>
        [SerializeField] bool _mainMenu;
        /// <summary>
        /// Marks unapplied changes: OnChange shows it, and ApplySettings and Deactivate hide it.
        /// </summary>
        [SerializeField] GameObject _changedObj;
        [SerializeField] GameObject _settingsTab;
        [SerializeField] GameObject _controlsTab;
        [SerializeField] UnityEvent onApplySettings;
        [SerializeField] UnityEvent onGoToMainMenu;
        [SerializeField] GameObject backToMenuConfirmer;

        private ScrollIntoView scroller;
        private bool backToMenuConfirmerOpen;

        /// <summary>
        /// Always true here, so Activate sets timeScale to 0 and Deactivate sets it back to 1.
        /// </summary>
        bool change_time_scale = true;

        public SettingsMenuItem[] Items => items;


        /// <summary>
        /// Every select_page resets this to 0, so the starting value 1 only matters before the
        /// first page is selected.
        /// </summary>
        int selectedId = 1;
        /// <summary>
        /// Holds the current page's items; select_page replaces it, and Start's init runs on
        /// whatever it holds at that point.
        /// </summary>
        public SettingsMenuItem[] items;
        /// <summary>
        /// Receives HandleInput each active frame; it keeps its previous item when no Id matches
        /// selectedId.
        /// </summary>
        SettingsMenuItem cur_item;
        SettingsPage cur_page;

        MixLevels _mixLevels;

        bool active = false;
        bool wasActivated = false;

        private string last_input_up;
        private string last_input_down;

        /// <summary>
        /// Syncs to every vertical blank and caps the frame rate at 60. It then initialises the
        /// assigned items and caches MixLevels, which Deactivate needs for force_save.
        /// </summary>
        private void Start()
        {
            scroller = GetComponent<ScrollIntoView>();
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = 60;
            init();
            _mixLevels = GetComponent<MixLevels>();
        }

        /// <summary>
        /// While the flag is set, Update treats Exit or Back as cancel and Use or Jump as confirm.
        /// </summary>
        public void OpenBackMenuCofirmer()
        {
            backToMenuConfirmer.SetActive(true);
            backToMenuConfirmerOpen = true;
        }

        public void OnChange()
        {
            _changedObj.SetActive(true);
        }

        public void OpenUrl()
        {
            Application.OpenURL(
                "https://store.steampowered.com/app/1811330/Lord_Ambermaze/");
        }

        /// <summary>
        /// Casts the integer from UI events to SettingsPages: 0 is settings, 1 audio, 2 video and 3
        /// controls.
        /// </summary>
        public void select_page(int page_id)
        {
            select_page( (SettingsPages) page_id);
        }

        /// <summary>
        /// Returns to the settings page, which reloads its items and selects id 0.
        /// </summary>
        public void refresh_items()
        {
            select_page(SettingsPages.settings);
        }

        /// <summary>
        /// The settings tab shows only for the settings page; the controls tab shows for every
        /// other page, audio and video included.
        /// </summary>
        private void SetTabsSettings(bool active)
        {
            _settingsTab.SetActive(active);
            _controlsTab.SetActive(!active);
        }

        /// <summary>
        /// Shows each page whose type matches and hides the rest; if several pages match, the last
        /// one's items and page are kept.
        /// </summary>
        public void select_page(SettingsPages page_type)
        {
            SetTabsSettings(page_type == SettingsPages.settings);
            selectedId = 0;
            foreach (SettingsPage page in pages)
            {
                if (page.page == page_type)
                {
                    items = page.items;
                    cur_page = page;
                    page.gameObject.SetActive(true);
                    page.event_?.Invoke();
                }
                else
                {
                    page.gameObject.SetActive(false);
                }
            }

            selectId();
        }


        void init()
        {
            foreach (var item in items)
            {
                item.Init(this);
            }
        }

        /// <summary>
        /// Fires onApplySettings only if OnChange ran since the last apply or close, so a second
        /// call in a row does nothing.
        /// </summary>
        public void ApplySettings()
        {
            if (_changedObj.activeSelf)
            {
                onApplySettings?.Invoke();
                _changedObj.SetActive(false);
            }
        }


        public void setActive(bool active)
        {
            this.active = active;
        }

        public void exit()
        {
            Application.Quit();
        }

        public void CloseConfirmer()
        {
            backToMenuConfirmerOpen = false;
            backToMenuConfirmer.SetActive(false);
        }

        /// <summary>
        /// Fires the main-menu event before Deactivate, so listeners run while time is still frozen
        /// and the block is still raised.
        /// </summary>
        private void GoToMainMenu()
        {
            onGoToMainMenu?.Invoke();
            Deactivate();
        }

        private void Update()
        {
            // Any of these nine blockers suppresses all menu input for the frame, opening the menu
            // included.
            if (CommonBlocker.IsBlocked(CommonBlocks.Fade))
                return;

            if (CommonBlocker.IsBlocked(CommonBlocks.QuestComs))
                return;

            if (CommonBlocker.IsBlocked(CommonBlocks.CutScene))
                return;

            if (CommonBlocker.IsBlocked(CommonBlocks.NotSaved))
                return;

            if (CommonBlocker.IsBlocked(CommonBlocks.PasswordInput))
                return;

            if (CommonBlocker.IsBlocked(CommonBlocks.DeathFade))
                return;

            if (CommonBlocker.IsBlocked(CommonBlocks.MainMenu))
                return;
            
            if (CommonBlocker.IsBlocked(CommonBlocks.CustomCommon))
                return;

            if (CommonBlocker.IsBlocked(CommonBlocks.Dialog))
                return;
            // Exit is read once and reused for closing the confirmer, leaving pages and opening
            // the menu; Use and Jump are read only while active.
            bool startClick = ButtonWrap.GetButtonDown(CommonButtons.Exit);
            bool used = false;
            if (active) used = ButtonWrap.GetButtonDown(CommonButtons.Use) ||
                               ButtonWrap.GetButtonDown(CommonButtons.Jump);


            if (active)
            {
                // With the confirmer open and nothing pressed, control falls through, so item
                // navigation still runs under the confirmer.
                if (backToMenuConfirmerOpen)
                {
                    var backClick = ButtonWrap.GetButtonDown(CommonButtons.Back);
                    
                    if (startClick|| backClick)
                    {
                        CloseConfirmer();
                        return;
                    }

                    if (used)
                    {
                        GoToMainMenu();
                        return;
                    }
                    
                }
                var backClick1 = ButtonWrap.GetButtonDown(CommonButtons.Back);

                // Back or Exit closes the menu from the settings page and returns to settings from
                // any other page. After Deactivate, active is false, so the input block below is
                // skipped this frame.
                if (startClick|| backClick1)
                    switch (cur_page.page)
                    {
                        case SettingsPages.settings:
                            Deactivate();
                            break;
                        default:
                            select_page(SettingsPages.settings);
                            break;
                    }
            }

            else if (!_mainMenu && startClick)
            {
                // Opening is refused while BackMenu is blocked. Once opened, the block below runs
                // in the same frame with used false, because used was read while the menu was
                // inactive.
                if (!CommonBlocker.IsBlocked(CommonBlocks.BackMenu))
                    Activate();
            }

            if (active)
            {
                HandleInput(used);
                HandleInputItem();
                // The tab buttons only switch between settings and controls; audio and video are
                // reached only through select_page.
                if (ButtonWrap.GetButtonDown("TabLeft"))
                {
                    if (cur_page.page != SettingsPages.settings)
                        select_page(SettingsPages.settings);
                }
                if (ButtonWrap.GetButtonDown("TabRight"))
                {
                    if (cur_page.page != SettingsPages.controls)
                        select_page(SettingsPages.controls);
                }
            }
        }

        /// <summary>
        /// Hides pending changes without firing onApplySettings, and saves mix levels on every
        /// close.
        /// </summary>
        public void Deactivate()
        {
            if (change_time_scale)
                Time.timeScale = 1;

            onDeactivateEvent_?.Invoke();
            settingsObj.SetActive(false);
            CommonBlocker.Unblock(CommonBlocks.CommonBlocker);
            active = false;
            cur_page = null;
            _changedObj.SetActive(false);
            _mixLevels.force_save();
        }

        /// <summary>
        /// Always opens on the settings page with id 0 selected.
        /// </summary>
        public void Activate()
        {
            if (change_time_scale)
                Time.timeScale = 0;

            onActivateEvent_?.Invoke();
            settingsObj.SetActive(true);
            active = true;
            wasActivated = true;
            CommonBlocker.Block(CommonBlocks.CommonBlocker);
            select_page(SettingsPages.settings);
            selectId();
        }

        /// <summary>
        /// Until some item has been selected, nothing receives per-item input.
        /// </summary>
        void HandleInputItem()
        {
            if (cur_item == null)
                return;
            cur_item.HandleInput();
        }

        public void moveDown()
        {
            SoundManager.PlaySound(SoundType.TicTac);
            selectedId++;
            // Wraps around: with 5 items, id 4 becomes 5, which is greater than 4, so it returns
            // to 0.
            if (selectedId > items.Length - 1)
                selectedId = 0;

            selectId();
        }

        public void moveUp()
        {
            SoundManager.PlaySound(SoundType.TicTac);
            selectedId--;
            // With 5 items, id 0 becomes -1 and wraps to 4.
            if (selectedId < 0)
                selectedId = items.Length - 1;
            selectId();
        }

        public void SelectId(SettingsMenuItem menuItem)
        {
            // Uses the item's position in the array as the id. An item not in items gives -1,
            // which deselects every item whose Id is not -1 and leaves cur_item unchanged.
            selectedId = items.ToList().FindIndex(button => button == menuItem);
            selectId();
        }

        public void SelectId(int id)
        {
            selectedId = id;
            selectId();
        }

        public void onHover(int id)
        {
            selectedId = id;
            selectId(); 
        }

        /// <summary>
        /// Matches on item.Id, while invoke_func indexes items by selectedId, so each Id is
        /// expected to equal its position in the array. The page's rect is turned off during the
        /// pass and back on after it.
        /// </summary>
        public void selectId()
        {
            if (cur_page.rect != null)
                cur_page.rect.enabled = false;

            foreach (var item in items)
            {
                if (item.Id == selectedId)
                {
                    item.OnSelected();
                    // Only the controls page scrolls the selected item into view.
                    if (cur_page.page == SettingsPages.controls)
                        scroller?.ScrollTo(item.GetComponent<RectTransform>());

                    cur_item = item;
                }
                else
                {
                    item.OnDeselected();
                }
            }

            if (cur_page.rect != null)
                cur_page.rect.enabled = true;
        }

        public void invoke_func()
        {
            items[selectedId].Activate();
        }

        /// <summary>
        /// Down takes priority over Up in the same frame; a Use or Jump press plays a sound and
        /// activates the item at selectedId.
        /// </summary>
        public void HandleInput(bool used)
        {
            if (ButtonWrap.IsAxisDown(WELSANIA.Core.Direction.Down))
            {
                moveDown();
            }
            else if (ButtonWrap.IsAxisDown(WELSANIA.Core.Direction.Up))
            {
                moveUp();
            }

            if (used)
            {
                SoundManager.PlaySound(SoundType.Shoot);
                invoke_func();
            }
        }
    }
}
