/*
 * Blinks a UI Image between its starting color and a set indicator color a set number of times.
 * Show restarts a coroutine that, on each cycle, tweens the color out and back with iTween and
 * waits one transition duration after each tween. iTween passes each in-between color to
 * ChangeColor by name. With _showTimes 2 and a 0.25 s duration, one Show lasts 1 s and ends on the
 * starting color.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Indicators
{
    public class ColorIndicator : MonoBehaviour, IIndicator
    {
        [SerializeField] private int _showTimes = 2;

        [SerializeField] private Image _image;
        [SerializeField] private Color _indicatorColor;
        [SerializeField] private float _transitionDuration;

        /// <summary>
        /// Read once in Awake, so every blink returns to the color the image had at startup, not to
        /// any color set later.
        /// </summary>
        private Color _initColor;
        
        private IEnumerator _enProcess;

        private void Awake()
        {
            _initColor = _image.color;
        }
        
        public void Show()
        {
            // Stopping the running blink first keeps two coroutines from alternating tweens on the
            // same image when Show is called again mid-blink.
            if (_enProcess != null) StopCoroutine(_enProcess);
            _enProcess = Process();
            StartCoroutine(_enProcess);
        }

        /// <summary>
        /// The iTween "onupdate" hook calls this by its name as a string, so renaming it or
        /// changing its single Color parameter cuts the tween off from the image.
        /// </summary>
        public void ChangeColor(Color color)
        {
            _image.color = color;
        }

        private IEnumerator Process()
        {
            for (int i = 0; i < _showTimes; i++)
            {
                ColorFromTo(_initColor, _indicatorColor);
                yield return new WaitForSeconds(_transitionDuration);
                
                ColorFromTo(_indicatorColor, _initColor);
                yield return new WaitForSeconds(_transitionDuration);
            }
        }

        private void ColorFromTo(Color color1, Color color2)
        {
            // Stops any tween still running on the image's object so the new one does not compete
            // with it.
            iTween.Stop(_image.gameObject);
            iTween.ValueTo(_image.gameObject, iTween.Hash(
                "from", color1,
                "to", color2,
                "time", _transitionDuration,
                "onupdate", "ChangeColor",
                "onupdatetarget", gameObject));
        }
    }
}
