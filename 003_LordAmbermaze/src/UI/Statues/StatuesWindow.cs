/*
 * Drives a statue-card window that a host window system opens, ticks and closes. Init finds the
 * Animator and the child StatueCardsPanel and hands the panel this window. Activate and Deactivate
 * set the Animator "show" flag. CustomUpdate, called by the host each frame, closes the window
 * through the host's callback unless approval is pending, then ticks the panel.
 */
using System;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.UI.Statues
{
    public class StatuesWindow : MonoBehaviour, IWindowElement, IStatuesWindow
    {
        public RectTransform RectTransform => moveTransform;
        public GameObject highlightObj => highlight;
        public bool needApprove { get; private set; }

        [SerializeField] private RectTransform moveTransform;
        [SerializeField] private GameObject highlight;
        
        private void Start()
        {
            Init();
        }

        private Animator _anim;
        private bool _active;
        private StatueCardsPanel _statueCardsPanel;

        /// <summary>
        /// Guard shared by Start and Activate, so whichever runs first does the setup and the panel
        /// is initialised once.
        /// </summary>
        internal bool _init;

        private void Init()
        {
            if (_init) return;
            _init = true;

            _anim = GetComponent<Animator>();
            _statueCardsPanel = GetComponentInChildren<StatueCardsPanel>();
            _statueCardsPanel.Init(this);
        }

        /// <summary>
        /// While needApprove is true, Back, Exit and useItemPressed are all ignored, but the panel
        /// still gets its update.
        /// </summary>
        public void CustomUpdate(bool useItemPressed, Action deactivate)
        {
            if (!needApprove)
            {
                if (ButtonWrap.GetButtonDown(CommonButtons.Back) || ButtonWrap.GetButtonDown(CommonButtons.Exit))
                {
                    deactivate.Invoke();
                }

                if (useItemPressed)
                {
                    deactivate.Invoke();
                }
            }

            _statueCardsPanel.CustomUpdate();
        }


        public void Deactivate()
        {
            _anim.SetBool("show", false);
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void Activate()
        {
            Init();
            
            _statueCardsPanel.OnActivate();
            _anim.SetBool("show", true);
        }

        public void NeedApprove(bool needApprove)
        {
            this.needApprove = needApprove;
        }


        public void Hide()
        {
            Deactivate();
        }

        public void AnimActivate()
        {
            _anim.SetBool("show", true);
        }

        /// <summary>
        /// "open" is a separate Animator flag from "show", and nothing here sets it back to false.
        /// </summary>
        public void OpenWindow()
        {
            _anim.SetBool("open", true);
        }
    }
}
