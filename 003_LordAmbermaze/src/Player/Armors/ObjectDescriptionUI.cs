/*
 * Screen-space description panel published through a static Instance, with the most recently
 * awoken component taking that slot. A caller sets the target with Init and the key with SetText;
 * making the panel visible places it next to the target once, with no per-frame tracking.
 */
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ObjectDescriptionUI : MonoBehaviour
    {
        public static ObjectDescriptionUI Instance;

        [SerializeField]
        private TextMeshProUGUI _text;
        [SerializeField]
        private RectTransform _background;
        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private Vector2 _offset;
        private UnityEngine.Camera _mainCamera;
        private RectTransform _canvasRectTransform;
        private Transform _targetTransform;

        public void Awake()
        {
            Instance = this;
            // Hidden here before the camera is cached; this causes no problem because no target is
            // set yet, so no placement runs.
            SetVisibility(false);
            _mainCamera = UnityEngine.Camera.main;
            _canvasRectTransform = _canvas.GetComponent<RectTransform>();
        }

        public void Init(Transform targetTransform)
        {
            _targetTransform = targetTransform;
        }

        public void SetText(string text)
        {
            _text.text = KeyMultiLocalization.tr(text, "Main");
            _text.font = MultiLocalization.Instance.getCurrentFont();
        }

        public void SetVisibility(bool visible)
        {
            _background.gameObject.SetActive(visible);
            if (visible && _targetTransform != null)
            {
                UpdatePositionOnce();
            }
        }

        private void UpdatePositionOnce()
        {
            var screenPosition = (Vector2)_mainCamera.WorldToScreenPoint(_targetTransform.position);
            // The world position becomes screen pixels, gets the serialized pixel offset, and is
            // converted into the canvas rectangle's local space for anchoredPosition.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRectTransform, screenPosition + _offset, _mainCamera, out Vector2 localPosition);
            _background.anchoredPosition = localPosition;
        }
    }
}
