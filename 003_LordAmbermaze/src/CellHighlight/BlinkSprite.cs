/*
 * Makes a sprite blink while the object is enabled by fading its alpha to zero and back in a loop,
 * and restores full opacity when disabled.
 */
using DG.Tweening;
using UnityEngine;

namespace LordAmbermaze.CellHighlight
{
    public class BlinkSprite : MonoBehaviour
    {
        private SpriteRenderer uiElement;
        private Tween blinkTween;
        public float blinkDuration = 0.5f;

        private void OnEnable()
        {
            // Caches the renderer on first enable only.
            if (uiElement == null)
            {
                uiElement = GetComponent<SpriteRenderer>();
            }
            if (uiElement != null)
            {
                var color = uiElement.color;
                color.a = 1f;
                uiElement.color = color;
                // Yoyo loop: fully opaque to invisible and back, one cycle taking twice
                // blinkDuration. SetUpdate(true) keeps it running when Time.timeScale is zero.
                blinkTween = uiElement
                    .DOFade(0, blinkDuration)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.Linear)
                    .SetUpdate(true);
            }
        }

        private void OnDisable()
        {
            if (blinkTween != null && blinkTween.IsActive())
            {
                blinkTween.Kill();
            }
            // Restores alpha so a later enable starts from fully visible.
            if (uiElement != null)
            {
                var color = uiElement.color;
                color.a = 1f;
                uiElement.color = color;
            }
        }
    }
}
