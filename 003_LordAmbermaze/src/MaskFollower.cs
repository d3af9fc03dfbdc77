/*
 * Pins a UI rect to the screen position of a character transform every frame, while the rect
 * pulses in scale between 1 and 0.95. Update does nothing until Init has supplied a camera and a
 * target.
 */
using DG.Tweening;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze
{
    public class MaskFollower : MonoBehaviour
    {
        RectTransform rect;
        Transform _characterTr;

        UnityEngine.Camera _camera;

        internal void Init(UnityEngine.Camera camera, Transform characterTr)
        {
            rect = GetComponent<RectTransform>();
            // Resets the scale to 1 instantly, so the pulse always starts from full size.
            rect.DOScale(1, 0f);

            // Loops of -1 repeat forever, with 0.2 seconds each way between 1 and 0.95.
            rect.DOScale(0.95f, 0.2f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

            _camera = camera;
            _characterTr = characterTr;
        }


        /// <summary>
        /// Clearing the camera stops Update from moving the rect, and the pulse is killed by its
        /// rect-transform target.
        /// </summary>
        internal void OnRelease()
        {
            _camera = null;
            DOTween.Kill(rect);
        }

        void Update()
        {
            if (_characterTr == null || _camera == null) return;
            Vector3 pos = _camera.WorldToScreenPoint(_characterTr.position);
            rect.position = pos;
        }
    }
}
