/*
 * Tints an Image with a critical color whenever the progress bar on the same object reports a
 * value of 1 or less, and restores the color the Image had at Awake otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.ProgressBar
{
    public class ProgressBarColor : MonoBehaviour, IProgressBarColor
    {
        [SerializeField] Color _criticalColor;
        [SerializeField] Image _image;

        private Color _initColor;
        private IProgressBar _progressBar;
        
        private void Awake()
        {
            _progressBar = GetComponent<IProgressBar>();
            _progressBar.OnChange += OnChange;
            _initColor = _image.color;
        }

        private void OnChange(float curValue, float maxValue)
        {
            // The threshold is absolute and ignores maxValue: 1 of 2 and 1 of 9 both count as
            // critical.
            if (curValue <= 1)
            {
                _image.color = _criticalColor;
                return;
            }
            _image.color = _initColor;
        }
    }
}
