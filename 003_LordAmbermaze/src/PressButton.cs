/*
 * Tracks a hold on Use, Jump or the left mouse button, firing onPress on every release and
 * onLogPressed each time the hold passes needPressTime, while filling the progress images in 20
 * steps. The owner must call Init and then CustomUpdate once per frame, because nothing here runs
 * on its own.
 */
using System;
using WELSANIA.Core;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze
{
    public class PressButton : MonoBehaviour
    {
        [SerializeField] private Image[] progressHighlights;
        
        private float needPressTime = 2f;
        private float maxDividers = 20f;
        
        private bool pressed;
        private float pressedTime;
        private Action onPress;
        private Action onLogPressed;

        public void Init(Action onPress, Action onLogPressed, float needPressTime = 2f)
        {
            this.onPress = onPress;
            this.onLogPressed = onLogPressed;
            this.needPressTime = needPressTime;
        }

        public void CustomUpdate()
        {
            var click = InputManagerC.GetButtonDown(CommonButtons.Use) || InputManagerC.GetButtonDown(CommonButtons.Jump) || Input.GetMouseButtonDown(0);
            var unclick = InputManagerC.GetButtonUp(CommonButtons.Use) || InputManagerC.GetButtonUp(CommonButtons.Jump) || Input.GetMouseButtonUp(0);

            if (click)
            {
                pressed = true;
            }

            if (pressed)
            {
                OnPressed();
            }
            
            // Release is checked after the press, so a press and release in one frame still add
            // that frame's time before onPress fires; a release after a long hold also fires
            // onPress.
            if (unclick)
            {
                pressed = false;
                OnButtonUp();
            }
        }

        public void Refresh()
        {
            // Clears the hold and the fill without firing either callback.
            pressed = false;
            pressedTime = 0f;
            UpdateHighlights();
        }

        private void OnButtonUp()
        {
            pressedTime = 0f;
            UpdateHighlights();
            onPress?.Invoke();
        }

        private void OnPressed()
        {
            pressedTime += Time.deltaTime;
            if (pressedTime > needPressTime)
            {
                // Resetting here makes a continued hold fire onLogPressed again every
                // needPressTime seconds.
                pressedTime = 0f;
                onLogPressed?.Invoke();
            }
            UpdateHighlights();
        }

        private void UpdateHighlights()
        {
            var p = Mathf.Clamp01(pressedTime / needPressTime);
            
            //Convert to maxDividers segments
            var divHard = 1f / maxDividers;
            
            // Snaps progress down to a multiple of 1/20, so 0.37 becomes 7 steps, which is 0.35.
            var p2 = (int)(p/divHard)/maxDividers;
            
            foreach (var highlight in progressHighlights)
            {
                highlight.fillAmount = p2;
            }
        }
    }
}
