/*
 * Shows separators between the segments of a UI bar and sets the layout spacing so the segments
 * fill a fixed 72-unit width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.ProgressBar
{
    public class ProgressBarDelimiter : MonoBehaviour
    {
        [SerializeField] GameObject[] _delimiters;
        [SerializeField] HorizontalLayoutGroup _group;

        private float _delimiterWidth = 4f;
        private float _maxWidth = 72f;
        private int _maxBars = 9;

        public void Setup(float barsAmount)
        {
            SetDelimiters(barsAmount);
            SetSpacing(barsAmount);
        }

        private void SetDelimiters(float barsAmount)
        {
            var barsAmountInt = (int)barsAmount - 1;
            for (int i = 0; i < _delimiters.Length; i++)
            {
                // One delimiter fewer than bars is shown, and none at all above nine bars;
                // example: 4 bars activates indices 0 to 2.
                var active = i < barsAmountInt && barsAmount <= _maxBars;
                _delimiters[i].SetActive(active);
            }
        }

        private void SetSpacing(float barsAmount)
        {
            var barsAmountInt = (int)barsAmount - 1;
            // Example: 4 bars gives spacing (72 - 4 * 3) / 4 = 15.
            _group.spacing = (_maxWidth - _delimiterWidth * barsAmountInt) / barsAmount;
        }
    }
}
