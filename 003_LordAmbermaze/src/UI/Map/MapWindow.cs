/*
 * Drives the map window as a window element: a caller activates it, then calls CustomUpdate every
 * frame while it is open. Each frame reads the buttons to close the window or switch between the
 * surface and caves tabs, and lights direction arrows from the movement axes. Visibility runs
 * through the animator's "show" and "open" bools. Closing raises RefreshCaveMap, as does disabling
 * the object.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using System;
using UnityEngine;

namespace LordAmbermaze.UI.Map
{
    public class MapWindow : MonoBehaviour, IWindowElement
    {
        [SerializeField] GameObject surfaceTab;
        [SerializeField] GameObject cavesTab;
        [SerializeField] RectTransform moveTransform;

        private Animator _anim;
        [SerializeField] GameObject highlight;
        [SerializeField] GameObject leftHighlight;
        [SerializeField] GameObject rightHighlight;
        [SerializeField] GameObject upHighlight;
        [SerializeField] GameObject downHighlight;
        
        public GameObject highlightObj => highlight;
        private MapHintsManager mapHintsManager;
        /// <summary>
        /// Start and Activate both call Init, and this flag makes only the first call fetch the
        /// components.
        /// </summary>
        internal bool _init;

        private void Start()
        {
            Init();
        }

        private void Init()
        {
            if (_init)
            {
                return;
            }
            
            _init = true;
            mapHintsManager = GetComponent<MapHintsManager>();
            _anim = GetComponent<Animator>();
        }

        private void OnCavesChanged()
        {
            // Exactly one of the two tabs is active, chosen by the static MapManager.cavesShowed
            // flag.
            surfaceTab.SetActive(!MapManager.cavesShowed);
            cavesTab.SetActive(MapManager.cavesShowed);
        }
        
        void OnDisable()
        {
            EventManager.TriggerEvent(EventList.RefreshCaveMap);
        }

        public RectTransform RectTransform => moveTransform;
        public void CustomUpdate(bool useItemPressed, Action deactivate)
        {
            // The use-item press and the back/exit press are checked on their own, and each one
            // calls the caller's deactivate and then raises the refresh event.
            if (useItemPressed)
            {
                deactivate();
                OnDeactivate();
            }
            if (ButtonWrap.GetButtonDown(CommonButtons.Back) ||
                ButtonWrap.GetButtonDown(CommonButtons.Exit))
            {
                deactivate();
                OnDeactivate();
                
            }
            // On a gamepad the Skip button toggles the caves, otherwise Skill1; the tabs are then
            // re-read from MapManager.cavesShowed right after the event is raised.
            if (ButtonWrap.GetButtonDown(InputManagerC.isGamepad() ? Buttons.Skip : Buttons.Skill1))
            {
                EventManager.TriggerEvent(EventList.ToggleCaves);
                OnCavesChanged();
            }
            
            UpdateHighlight();
        }

        private void OnDeactivate()
        {
            EventManager.TriggerEvent(EventList.RefreshCaveMap);
        }
        
        void UpdateHighlight()
        {
            float horizontal = InputManagerC.GetAxis(InputAxis.MoveHorizontal);
            float vertical = InputManagerC.GetAxis(InputAxis.MoveVertical);

            // An axis must pass half deflection either way. For example, horizontal -0.7 lights
            // the left arrow and 0.3 lights none; a diagonal can light two arrows at once.
            float threshold = .5f;
            
            leftHighlight.SetActive(horizontal < -threshold);
            rightHighlight.SetActive(horizontal > threshold);
            upHighlight.SetActive(vertical > threshold);
            downHighlight.SetActive(vertical < -threshold);
        }

        public void Deactivate()
        {
            // Clears both animator bools and the four arrows; the main highlight object is left as
            // it is.
            _anim.SetBool("show", false);
            _anim.SetBool("open", false);
            leftHighlight.SetActive(false);
            rightHighlight.SetActive(false);
            upHighlight.SetActive(false);
            downHighlight.SetActive(false);
        }

        public void Activate()
        {
            // Init is called here as well because Activate can run before Start.
            Init();
            
            mapHintsManager.OnOpen();
            _anim.SetBool("show", true);
            OnCavesChanged();
        }

        public void Hide()
        {
            Deactivate();
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void AnimActivate()
        {
            // Sets only "show", with no hint update or tab sync, unlike Activate.
            _anim.SetBool("show", true);
        }

        public void OpenWindow()
        {
            _anim.SetBool("open", true);
        }
    }
}
