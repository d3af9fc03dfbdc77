/*
 * Counts a TextMeshPro number from a start value up to a target over a set time. StartIncrement
 * stores the parameters and runs a coroutine that waits out the delay, then moves a 0 to 1
 * progress forward in fixed steps of 1/_fps seconds. Each step redraws the text as prefix,
 * formatted value, then appendix. InstantShow stops the coroutine and draws the target at once.
 * The formatter defaults to DigitFormatter and can be replaced with SetFormatter before counting
 * starts.
 */
using LordAmbermaze.UI.FinishStat.Formatter;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.Level
{
    public class DigitsIncrementEffect : MonoBehaviour
    {
        [SerializeField] private float _fps = 30;
        private IFormatter _formatter = new DigitFormatter();

        private TextMeshProUGUI _textMesh;

        private int _digits;
        private int _startDigits;

        private float _time;
        private float _delay;

        private string _appendix;
        private string _prefix;

        private IEnumerator _processEn;

        private Action _callback;

        private void Awake()
        {
            _textMesh = GetComponent<TextMeshProUGUI>();
            // Shows "0" until the first redraw, whatever text the component held in the editor.
            _textMesh.text = "0";
        }

        public void SetFormatter(IFormatter formatter)
        {
            _formatter = formatter;
        }

        public void StartIncrement(int digits, 
            float time, 
            float delay = 0, 
            string appendix = "",
            int startDigits = 0, 
            string prefix = "", 
            Action callback = null)
        {
            _startDigits = startDigits;
            _digits = digits;
            _time = time;
            _delay = delay;
            _appendix = appendix;
            _prefix = prefix;
            _callback = callback;

            _processEn = StartProcess();
            StartCoroutine(_processEn);
        }

        private IEnumerator StartProcess()
        {
            yield return new WaitForSeconds(_delay);

            // Progress per step is frame time divided by total time: at 30 fps and a time of 1.5
            // each step adds about 0.0222, so the count takes about 45 steps. A time of 0 gives an
            // infinite step that Clamp01 turns into 1, so the number jumps to the target after one
            // wait.
            float frameTime = 1 / _fps;
            float velocity = frameTime / _time;
            float val = 0;

            WaitForSeconds waitTime = new WaitForSeconds(frameTime);
            while(val < 1)
            {
                val += velocity;
                val = Mathf.Clamp01(val);
                yield return waitTime;

                UpdateDigits(val);
            }

            // Cleared after it runs, so it fires once per StartIncrement; InstantShow never
            // invokes it.
            _callback?.Invoke();
            _callback = null;

            UpdateDigits(1);
        }

        private void UpdateDigits(float val)
        {
            // The cast after Lerp truncates toward zero: counting from 0 to 7 shows 3 at progress
            // 0.5, and only progress 1 is sure to land exactly on the target.
            int num = (int)Mathf.Lerp(_startDigits, _digits, val);
            _textMesh.text = _prefix + _formatter.Format(num) + _appendix;
            if (!string.IsNullOrEmpty(_appendix)) Debug.Log(_appendix);
        }

        public void InstantShow(int digits,
                                string appendix = "",
                                string prefix = "")
        {
            if (_processEn != null)
            {
                StopCoroutine(_processEn);
                _processEn = null;
            }

            _digits = digits;
            _appendix = appendix;
            _prefix = prefix;
            // Progress 1 gives exactly _digits whatever _startDigits holds, so the start value
            // does not need resetting here.
            UpdateDigits(1);
        }
    }
}
