/*
 * Loops a blinking fade on the attached sprite while the object is enabled. Each cycle fades to
 * opaque and back to transparent twice with a short pause between, waits a longer pause, then
 * restarts. Awake caches the renderer, OnEnable starts the loop and OnDisable stops it.
 */
using DG.Tweening;
using UnityEngine;

namespace LordAmbermaze
{
    public class SwordAnimation : MonoBehaviour
    {
        private SpriteRenderer _spriteRenderer;

        private Sequence sequence;

        [SerializeField] private float _time = 0.3f;
        [SerializeField] private float _interval = 0.5f;
        [SerializeField] private float _interval2 = 0.1f;

        private void Awake() 
        {
            _spriteRenderer = GetComponent<SpriteRenderer>(); 
        }

        private void OnEnable() 
        {
            ShowEffect();
        }

        void ShowEffect()
        {
           
            // Killing any earlier sequence first keeps a single loop running when this is entered
            // again.
            sequence?.Kill();

            sequence = DOTween.Sequence();
            
            // 보이기
            sequence.Append(_spriteRenderer.DOColor(new Color(1f, 1f, 1f, 1f), _time).SetEase(Ease.InCirc));
            // 서서히 안 보이기
            sequence.Append(_spriteRenderer.DOColor(new Color(1f, 1f, 1f, 0f), _time).SetEase(Ease.InCirc));

            sequence.AppendInterval(_interval2);

            // 보이기
            sequence.Append(_spriteRenderer.DOColor(new Color(1f, 1f, 1f, 1f), _time).SetEase(Ease.InCirc));
            // 서서히 안 보이기
            sequence.Append(_spriteRenderer.DOColor(new Color(1f, 1f, 1f, 0f), _time).SetEase(Ease.InCirc));

            sequence.AppendInterval(_interval);
            // Rebuilding on completion repeats the cycle; with the defaults one cycle lasts 4 ×
            // 0.3 + 0.1 + 0.5 = 1.8 seconds.
            sequence.OnComplete(ShowEffect);
        }


        private void OnDisable() 
        {
            DOTween.Kill(_spriteRenderer.gameObject);

            sequence?.Kill();
        }
    }
}
