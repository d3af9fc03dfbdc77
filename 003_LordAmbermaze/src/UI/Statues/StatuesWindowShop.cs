/*
 * Runs a statue shop that opens itself when the OpenStatuesShop event fires, with no host window
 * driving it. Activate pauses the game by setting timeScale to 0, blocks HUD and Pause, shows the
 * resource popup and plays the show animation. Deactivate reverses each of these steps. OnShow and
 * OnHide toggle _active, and Update does nothing until OnShow has been called, so button input and
 * panel updates only run between those two calls.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.UI.Statues
{
    public class StatuesWindowShop : MonoBehaviour, IStatuesWindow
    {
        public RectTransform RectTransform => moveTransform;
        public bool needApprove { get; private set; }
        [SerializeField] private RectTransform moveTransform;

        private Animator _anim;
        private bool _active;
        private StatueCardsPanel _statueCardsPanel;

        internal bool _init;

        private void Awake()
        {
            _anim = GetComponent<Animator>();
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, so if timeScale is already 0 the event subscription
        /// waits until time runs again.
        /// </summary>
        private IEnumerator Start()
        {
            Init();
            yield return new WaitForSeconds(0.1f);
            StartListening();
        }
        
        /// <summary>
        /// Virtual so a subclass can listen for a different event while keeping the same Activate
        /// handler.
        /// </summary>
        protected virtual void StartListening()
        {
            EventManager.StartListening(LordAmbermaze.Core.EventList.OpenStatuesShop, Activate);
        }

        private void OnDestroy()
        {
            EventManager.StopListening(LordAmbermaze.Core.EventList.OpenStatuesShop, Activate);
        }

        private void Init()
        {
            if (_init) return;
            _init = true;

            _statueCardsPanel = GetComponentInChildren<StatueCardsPanel>();
            _statueCardsPanel.Init(this);
        }

        public void Update()
        {
            if (!_active) return;

            // Any other blocking UI closes the shop. Deactivate does not clear _active, so this
            // branch calls Deactivate again every frame until OnHide runs.
            if (CommonBlocker.IsBlocked(CommonBlocks.Settings) || CommonBlocker.IsBlocked(CommonBlocks.Menu) ||
                CommonBlocker.IsBlocked(CommonBlocks.Pagoda) || CommonBlocker.IsBlocked(CommonBlocks.Shop) ||
                CommonBlocker.IsBlocked(CommonBlocks.NpcDialogWindow) || CommonBlocker.IsBlocked(CommonBlocks.Popup) ||
                CommonBlocker.IsBlocked(CommonBlocks.BigChest))
            {
                if (_active)
                {
                    Deactivate();
                }
                return;
            }

            if (!needApprove)
            {
                if (ButtonWrap.GetButtonDown(CommonButtons.Back) || ButtonWrap.GetButtonDown(CommonButtons.Exit))
                {
                    Deactivate();
                }
            }

            _statueCardsPanel.CustomUpdate();
        }


        public void Deactivate()
        {
            // Restores normal speed and releases exactly the two blocks that Activate took, so the
            // HUD and pause menu work again.
            Time.timeScale = 1;
            CommonBlocker.Unblock(CommonBlocks.HUD);
            CommonBlocker.Unblock(CommonBlocks.Pause);
            _anim.SetBool("show", false);

            EventManager.TriggerEvent(LordAmbermaze.Core.EventList.HidePopupResources);
        }

        public void Activate()
        {
            // Repeated here so that a call made before Start has run still finds an initialised
            // panel.
            Init();
            _anim.SetBool("show", true);
            Time.timeScale = 0;
            CommonBlocker.Block(CommonBlocks.HUD);
            CommonBlocker.Block(CommonBlocks.Pause);
            _statueCardsPanel.OnActivate();

            EventManager.TriggerEvent(LordAmbermaze.Core.EventList.ShowPopupResources);
        }

        public void OnShow()
        {
            _active = true;
        }

        public void OnHide()
        {
            _active = false;
        }

        public void NeedApprove(bool needApprove)
        {
            this.needApprove = needApprove;
        }
    }
}
