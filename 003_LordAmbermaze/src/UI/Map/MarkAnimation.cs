/*
 * Makes a UI Image blink in an endless double pulse while its object is active. Enabling resets
 * the image to opaque white and builds a sequence that fades to half alpha and back twice, with a
 * short pause between the pulses, then waits and rebuilds itself from its completion callback.
 * Disabling kills the tweens.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Map
{
    public class MarkAnimation : MonoBehaviour
    {
        [SerializeField]
        private float _time = 0.3f;
        [SerializeField]
        private float _interval = 0.5f;
        [SerializeField]
        private float _interval2 = 0.1f;        

        private Sequence sequence;

        private Image _renderer;

        private void Awake()
        {
            _renderer = GetComponent<Image>();
        }

        private void OnEnable()
        {
            _renderer.DOColor(new Color(1, 1, 1, 1), 0);
            ShowEffect();
        }

        void ShowEffect()
        {
            // Killing the old sequence first keeps a re-enable or a completion restart from
            // stacking parallel loops.
            sequence?.Kill();
            sequence = DOTween.Sequence();
            sequence.Append(_renderer.DOColor(new Color(1, 1, 1, 0.5f), _time).SetEase(Ease.OutCirc).SetUpdate(true));
            sequence.Append(_renderer.DOColor(new Color(1, 1, 1, 1), _time).SetEase(Ease.OutCirc).SetUpdate(true));
            sequence.AppendInterval(_interval2).SetUpdate(true);
            sequence.Append(_renderer.DOColor(new Color(1, 1, 1, 0.5f), _time).SetEase(Ease.OutCirc).SetUpdate(true));
            sequence.Append(_renderer.DOColor(new Color(1, 1, 1, 1), _time).SetEase(Ease.OutCirc).SetUpdate(true));
            // With the default values one cycle lasts 4 × 0.3 + 0.1 + 0.5 = 1.8 seconds.
            sequence.AppendInterval(_interval).SetUpdate(true);
            sequence.OnComplete(ShowEffect);
        }

        private void OnDisable()
        {
            DOTween.Kill(_renderer.gameObject);
            sequence?.Kill();
        }
    }
}
