/*
 * Same blink as BlinkSprite but for a UI Graphic: on enable the alpha loops between full and zero;
 * on disable the tween is killed and full opacity restored.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.CellHighlight
{
    public class BlinkUIElement : MonoBehaviour
    {
        private Graphic uiElement;
        private Tween blinkTween;
        public float blinkDuration = 0.5f;

        private void OnEnable()
        {
            if (uiElement == null)
            {
                uiElement = GetComponent<Graphic>();
            }
            if (uiElement != null)
            {
                var color = uiElement.color;
                color.a = 1f;
                uiElement.color = color;
                // With the default 0.5 s, a full fade-out and fade-in takes 1 s; independent
                // update keeps blinking while the game is paused.
                blinkTween = uiElement
                    .DOFade(0, blinkDuration)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.Linear)
                    .SetUpdate(true);
            }
        }

        private void OnDisable()
        {
            // The check skips killing a tween that has already been destroyed.
            if (blinkTween != null && blinkTween.IsActive())
            {
                blinkTween.Kill();
            }
            if (uiElement != null)
            {
                var color = uiElement.color;
                color.a = 1f;
                uiElement.color = color;
            }
        }
    }
}
