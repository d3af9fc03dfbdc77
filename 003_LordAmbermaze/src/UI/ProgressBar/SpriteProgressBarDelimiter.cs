/*
 * Toggles and places separator objects along a sprite bar so that they divide it into equal
 * segments.
 */
using UnityEngine;

namespace LordAmbermaze.UI.ProgressBar
{
    public class SpriteProgressBarDelimiter : MonoBehaviour
    {
        [SerializeField] GameObject[] _delimiters;
        
        /// <summary>
        /// The bar spans local X from -0.37 to 0.37, a width of 0.74, and positions are measured
        /// from the left edge.
        /// </summary>
        private float _start = -0.37f;
        private float _maxWidth = 0.74f;
        private int _maxBars = 9;
        
        public void Setup(float barsAmount)
        {
            SetDelimiters(barsAmount);
            SetDelimitersPosition(barsAmount);
        }
        
        private void SetDelimiters(float barsAmount)
        {
            var barsAmountInt = (int)barsAmount - 1;
            for (int i = 0; i < _delimiters.Length; i++)
            {
                // One delimiter fewer than bars is shown, and none appear above nine bars.
                var active = i < barsAmountInt && barsAmount <= _maxBars;
                _delimiters[i].SetActive(active);
            }
        }

        private void SetDelimitersPosition(float barsAmount)
        {
            var shift = _maxWidth / barsAmount;
            for (int i = 0; i < _delimiters.Length; i++)
            {
                var delimeter = _delimiters[i];
                var delimeterTransform = delimeter.transform;
                var pos = delimeterTransform.localPosition;
                // Delimiter i sits at the end of segment i + 1; example: 4 bars gives a shift of
                // 0.185, which places indices 0 to 2 at -0.185, 0 and 0.185. Hidden delimiters are
                // moved as well.
                delimeterTransform.localPosition = new Vector3(_start + (shift * (i + 1)), pos.y, pos.z);
            }
        }
    }
}
