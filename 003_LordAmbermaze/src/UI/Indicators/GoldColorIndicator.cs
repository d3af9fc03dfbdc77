/*
 * Flashes an image and its text toward a highlight color and back whenever a wrong-operation event
 * fires while the object is enabled. Awake stores the starting colors, and Show restarts a
 * coroutine that runs the flashes. Each flash uses iTween value tweens that call ChangeColorImage
 * and ChangeColorText by name on this object. Waits and tweens ignore the time scale, so the flash
 * also plays while the game is paused.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Indicators
{
    public class GoldColorIndicator : MonoBehaviour, IIndicator
    {
        [SerializeField] private Image _image;
        [SerializeField] private TMPro.TextMeshProUGUI _textMesh;
        [SerializeField] private Color _indicatorColor;
        /// <summary>
        /// Number of to-and-back cycles; with the default 2 and a duration of .25 seconds, one
        /// flash sequence lasts 1 second.
        /// </summary>
        [SerializeField] private int _showTimes = 2;
        [SerializeField] private float _transitionDuration;
        private Color _initColorImage;
        private Color _initColorText;
        IEnumerator _enProcess;
        private void OnEnable()
        {
            EventManager.StartListening(EventList.WrongOperation, Show);
        }
        private void OnDisable()
        {
            EventManager.StopListening(EventList.WrongOperation, Show);
        }
        void Awake()
        {
            _initColorImage = _image.color;
            _initColorText = _textMesh.color;
        }
        public void Show()
        {
            // Stops a flash in progress so that repeated events restart from the first cycle
            // rather than running two loops at once.
            if (_enProcess != null)
                StopCoroutine(_enProcess);

            _enProcess = Process();
            StartCoroutine(_enProcess);
        }
        public void ChangeColorImage(Color color)
        {
            _image.color = color;
        }
        public void ChangeColorText(Color color)
        {
            _textMesh.color = color;
        }
        IEnumerator Process()
        {
            for (var i = 0; i < _showTimes; i++)
            {
                ColorFromTo(_initColorImage, _indicatorColor,
                            nameof(ChangeColorImage),
                            _image.gameObject);
                ColorFromTo(_initColorText, _indicatorColor,
                            nameof(ChangeColorText),
                            _textMesh.gameObject);
                yield return new WaitForSecondsRealtime(_transitionDuration);

                ColorFromTo(_indicatorColor, _initColorImage,
                            nameof(ChangeColorImage), _image.gameObject);
                ColorFromTo(_indicatorColor, _initColorText,
                            nameof(ChangeColorText), _textMesh.gameObject);
                yield return new WaitForSecondsRealtime(_transitionDuration);
            }
        }
        void ColorFromTo(Color color1, Color color2, string onUpdateFunc, GameObject obj)
        {
            // Stops earlier tweens on the same object first, so the old and new color tweens do
            // not fight over the color.
            iTween.Stop(obj);
            // The update method is found by name on this component's object, which is why the
            // color setters are public and their names are passed through nameof.
            iTween.ValueTo(obj,
                            iTween.Hash("from", color1,
                                        "to", color2,
                                        "time", _transitionDuration,
                                        "onupdate", onUpdateFunc,
                                        "onupdatetarget", gameObject,
                                        "ignoretimescale", true));
        }
    }
}
