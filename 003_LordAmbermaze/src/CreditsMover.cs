/*
 * Scrolls a credits panel upward every frame, ten times faster while Use or Jump is held. It calls
 * ScenesManager.FinishGame on Exit, on Back, or after a 5-second timeout that SoonClosePage
 * starts.
 */
using System.Collections;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze {
    public class CreditsMover : MonoBehaviour {
        RectTransform rectTransform;
        private float scrollSpeed = 70f;
        private float fastScrollSpeed = 700f;
        private IEnumerator closeProcess;

        bool _controlable = true;

        void Start() {
            rectTransform = this.transform.GetComponent<RectTransform>(); 
        }

        void Update() {
            var curScrollSpeed = InputManagerC.GetButton(CommonButtons.Use) || InputManagerC.GetButton(CommonButtons.Jump) ? fastScrollSpeed : scrollSpeed;
            // Scrolling runs before the control check, so the panel keeps moving after ClosePage
            // has turned input off.
            rectTransform.anchoredPosition += Vector2.up * curScrollSpeed * Time.deltaTime;

            if (!_controlable) {
                return;
            }

            if (ButtonWrap.GetButtonDown(WELSANIA.Core.CommonButtons.Exit) || ButtonWrap.GetButtonDown(WELSANIA.Core.CommonButtons.Back)) {
                ClosePage();
            }
        }

        public void ClosePage(){
            // Stops the pending timeout so it does not call ClosePage again; only the handle from
            // the latest SoonClosePage call is kept.
            if (closeProcess != null) {
                StopCoroutine(closeProcess);
            }            

            _controlable = false;
            ScenesManagement.ScenesManager.FinishGame();
        }

        public void SoonClosePage(){
            closeProcess = Utils.SetTimeOutStopable(()=> ClosePage(), 5f);
        }
    }
}
