/*
 * Sprite version of the progress bar: it scales a transform along X instead of setting an Image
 * fill. Updates store the value and maximum, reset an optional sprite delimiter when needed, raise
 * OnChange and then rescale.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.UI.ProgressBar
{
    public class SpriteProgressBar : MonoBehaviour, IProgressBar
    {
        [SerializeField] Transform _scaller;
        [SerializeField] Transform _container;

        private float _value;
        private float _maxValue;

        public event Action<float, float> OnChange;

        private void UpdateProgress()
        {
            // Example: value 2 with maximum 8 scales X to 0.25; nothing limits the scale, so a
            // value above the maximum gives a scale above 1.
            _scaller.localScale = new Vector3(_value / _maxValue, 1, 1);
        }

        public void Init(float value, float maxValue)
        {
            _value = value;
            _maxValue = maxValue;
            GetComponent<SpriteProgressBarDelimiter>()?.Setup(maxValue);
            OnChange?.Invoke(_value, maxValue);
            UpdateProgress();
        }

        public void SetValue(float value, float maxValue)
        {
            _value = value;
            // Unlike the UI bar, maxValue is required and always stored; the delimiter is rebuilt
            // only when the maximum actually changes.
            if (_maxValue != maxValue)
            {
                GetComponent<SpriteProgressBarDelimiter>()?.Setup(maxValue);
            }
            _maxValue = maxValue;
            OnChange?.Invoke(_value, _maxValue);
            UpdateProgress();
        }

        public void SetVisibility(bool visible)
        {
            _container.gameObject.SetActive(visible);
        }
    }
}
