/*
 * Plays a one-shot burst on an image: it shows the image, scales it up while fading it to
 * transparent, then hides it and restores its scale. Start sets the starting half-transparent
 * colour, and each Execute call builds a fresh tween sequence.
 */
using DG.Tweening;
using LordAmbermaze.Effects;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Skills
{
    public class FinishFillEffect : MonoBehaviour, IEffect
    {
        [SerializeField] private Image _effectImage;
        private float initOpacity = 0.5f;
        private float scale = 2;
        private float effectTime = .5f;

        private void Start()
        {
            // A zero-duration tween applies alpha 0.5 at once, so the image is half-transparent
            // before the first burst.
            _effectImage.DOColor(new Color(1, 1, 1, initOpacity), 0);
        }

        public void Execute(Material material)
        {
            // Steps: snap alpha back to initOpacity, then scale to 2 over 0.5 s while the joined
            // colour tween fades alpha to 0 over the same 0.5 s.
            var sequence = DOTween.Sequence();
            _effectImage.enabled = true;
            sequence.Append(_effectImage.DOColor(new Color(1, 1, 1, initOpacity), 0).SetEase(Ease.InCubic));
            sequence.Append(_effectImage.transform.DOScale(new Vector3(scale, scale, scale), effectTime));
            sequence.Join(_effectImage.DOColor(new Color(1, 1, 1, 0), effectTime))
                .OnComplete(OnComplete);
        }

        private void OnComplete()
        {
            // Scale goes back to one and the image is hidden, so the next Execute starts from the
            // resting state.
            _effectImage.transform.DOScale(Vector3.one, 0);
            _effectImage.enabled = false;
        }
    }
}
