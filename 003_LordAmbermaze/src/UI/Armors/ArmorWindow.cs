/*
 * Drives an armor menu window whose entries are the ArmorPanel components found among its
 * children. Init runs once and builds a list selector sized to the panel count. Vertical selector
 * input reports the chosen index to OnSelect, which selects that panel and deselects the others.
 * Activate refreshes every panel and raises the animator "show" flag, and Deactivate clears both
 * "show" and "open". The owner calls CustomUpdate each frame to forward input to the selector and
 * the selected panel, and to invoke its deactivate callback on use-item, Back or Exit.
 */
using System;
using WELSANIA.Core;
using WELSANIA.Core.Selector;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Armors
{
    public class ArmorWindow : MonoBehaviour, IWindowElement
    {
        [SerializeField] private RectTransform moveTransform;
        
        [SerializeField] private GameObject highlight;
        
        public RectTransform RectTransform => moveTransform;
        public GameObject highlightObj => highlight;

        private Animator _anim;
        private bool _active;
        private ArmorPanel[] _armorPanels;

        /// <summary>
        /// Guards Init so that Awake and Activate can both call it and the setup still happens
        /// once, whichever runs first.
        /// </summary>
        internal bool _init = false;

        private ArmorPanel selectedPanel;

        public IListSelector _listSelector;
        public ISelectorInput _selectorInput;

        private void Awake() => Init();
        
        private void Init()
        {
            if (_init) return;
            _init = true;
            _anim = GetComponent<Animator>();
            // Hierarchy order fixes the selector indices, so index i always refers to
            // _armorPanels[i].
            _armorPanels = GetComponentsInChildren<ArmorPanel>();
            _listSelector = new ListSelector(_armorPanels.Length);
            _selectorInput = new VerticalListSelectorInput(_listSelector, OnSelect, OnClick);
            // Starts with the first panel selected; with no child panels, index 0 is out of range
            // here.
            OnSelect(0);
        }

        private void OnSelect(int selectedId)
        {
            selectedPanel = _armorPanels[selectedId];
            for (var i = 0; i < _armorPanels.Length; i++)
            {
                var it = _armorPanels[i];
                if (i == selectedId)
                {
                    selectedPanel = it;
                    it.OnSelect();
                    continue;
                }

                it.OnDeselect();
            }
        }

        private void OnClick(int selectedId)
        {
            
        }

        private void UpdatePanels()
        {
            foreach (var panel in _armorPanels)
            {
                panel.Refresh();
                panel.Setup();
            }
        }

        /// <summary>
        /// Input goes to the selector first, so a selection change made this frame is reflected in
        /// which panel receives CustomUpdate. If use-item and Back are both pressed, deactivate
        /// runs twice.
        /// </summary>
        public void CustomUpdate(bool useItemPressed, Action deactivate)
        {
            _selectorInput.CustomUpdate();
            selectedPanel?.CustomUpdate();
            if (useItemPressed) deactivate.Invoke();
            if (ButtonWrap.GetButtonDown(CommonButtons.Back) || ButtonWrap.GetButtonDown(CommonButtons.Exit)) deactivate.Invoke();
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void Deactivate()
        {
            // Clearing both flags undoes AnimActivate and OpenWindow together.
            _anim.SetBool("show", false);
            _anim.SetBool("open", false);
        }

        public void Activate()
        {
            Init();
            // Each panel is refreshed and set up again on every activation, so its contents match
            // the current state when the window opens.
            UpdatePanels();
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
