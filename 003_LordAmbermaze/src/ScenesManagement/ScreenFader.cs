/*
 * Each hide or show request goes into one queue, and a single Play coroutine works through it one
 * request at a time, fading the CanvasGroup's alpha from its current value to 1 or 0. The _running
 * flag lets a request made during a fade join the same loop rather than start a second coroutine.
 * The _blocking flag makes sure each Fade Block is matched by exactly one Unblock, whether it
 * comes from a show or from OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.ScenesManagement
{
    /// <summary>
    /// Darkens the screen on ScreenHide and clears it on ScreenShow, answering with OnScreenHided
    /// and OnScreenShowed. Requests are played in order, so a show asked for during a hide comes
    /// after it. The Fade block is held from a hide until the next show ends.
    /// </summary>
    public class ScreenFader : MonoBehaviour
    {
        /// <summary>
        /// When left empty in the inspector, Awake takes the CanvasGroup on this same object.
        /// </summary>
        [SerializeField] private CanvasGroup _canvasGroup;
        /// <summary>
        /// Counted in unscaled seconds, so a fade still runs while timeScale is 0. At 0 or below,
        /// the loop is skipped and alpha jumps straight to its target.
        /// </summary>
        [SerializeField] private float _fadeTime = 0.5f;

        private readonly Queue<bool> _requests = new Queue<bool>();
        private bool _running;
        private bool _blocking;

        private void Awake()
        {
            if (_canvasGroup == null)
                _canvasGroup = GetComponent<CanvasGroup>();
            EventManager.StartListening(EventList.ScreenHide, Hide);
            EventManager.StartListening(EventList.ScreenShow, Show);
        }

        private void OnDestroy()
        {
            EventManager.StopListening(EventList.ScreenHide, Hide);
            EventManager.StopListening(EventList.ScreenShow, Show);
            // Releases the block if the object is destroyed while the screen is dark.
            SetBlocking(false);
        }

        private void Hide() => Request(true);

        private void Show() => Request(false);

        private void Request(bool hide)
        {
            _requests.Enqueue(hide);
            // A running Play checks the queue count again after every fade, so it picks up this
            // request itself.
            if (!_running)
                StartCoroutine(Play());
        }

        private IEnumerator Play()
        {
            _running = true;
            while (_requests.Count > 0)
            {
                var hide = _requests.Dequeue();
                if (hide)
                    SetBlocking(true);

                // Each fade starts from where the last one ended. For example, a show after a
                // finished hide goes from 1 to 0.
                var from = _canvasGroup.alpha;
                var to = hide ? 1f : 0f;
                for (float time = 0; time < _fadeTime; time += Time.unscaledDeltaTime)
                {
                    _canvasGroup.alpha = Mathf.Lerp(from, to, time / _fadeTime);
                    yield return null;
                }
                // The last step inside the loop stays below 1, so alpha is set to its exact target
                // here.
                _canvasGroup.alpha = to;
                // While dark, the group catches raycasts so clicks do not reach the UI beneath it.
                _canvasGroup.blocksRaycasts = hide;

                if (!hide)
                    SetBlocking(false);
                EventManager.TriggerEvent(hide ? EventList.OnScreenHided : EventList.OnScreenShowed);
            }
            _running = false;
        }

        private void SetBlocking(bool block)
        {
            // Keeps Block and Unblock paired: two hides in a row block only once, and a show or
            // destroy without an earlier hide unblocks nothing.
            if (block == _blocking)
                return;
            _blocking = block;
            if (block)
                CommonBlocker.Block(CommonBlocks.Fade);
            else
                CommonBlocker.Unblock(CommonBlocks.Fade);
        }
    }
}
