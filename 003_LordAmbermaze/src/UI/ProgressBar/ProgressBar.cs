/*
 * Fills a UI Image from a value and a maximum and reports each change through OnChange, which
 * color components on the same object listen to. Init and SetValue store the numbers, reset an
 * optional delimiter on the same object, raise OnChange and then update the fill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.ProgressBar
{
    public class ProgressBar : MonoBehaviour, IProgressBar
    {
        [SerializeField] Image _image;
        [SerializeField] Transform _container;

        private float _value;
        private float _maxValue;

        public event Action<float, float> OnChange;

        private void UpdateProgress()
        {
            // Example: value 3 with maximum 6 gives a fill of 0.5; Image keeps fillAmount within 0
            // to 1.
            _image.fillAmount = _value / _maxValue;
        }
        
        public void Init(float value, float maxValue)
        {
            _value = value;
            _maxValue = maxValue;
            GetComponent<ProgressBarDelimiter>()?.Setup(maxValue);
            OnChange?.Invoke(_value, maxValue);
            UpdateProgress();
        }

        public void SetValue(float value, float maxValue = 0)
        {
            // A maxValue of 0 means keep the current maximum, so the delimiter is rebuilt only
            // when a new maximum is passed.
            if (maxValue != 0)
            {
                _maxValue = maxValue;
                GetComponent<ProgressBarDelimiter>()?.Setup(maxValue);
            }
            _value = value;
            OnChange?.Invoke(_value, _maxValue);
            UpdateProgress();
        }

        public void SetVisibility(bool visible)
        {
            _container.gameObject.SetActive(visible);
        }
    }
}
