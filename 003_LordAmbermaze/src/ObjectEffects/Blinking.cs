/*
 * Makes the given sprites flicker. Execute starts a coroutine that, _blinkTimes times, tints every
 * sprite half-transparent white for _blinkDelay seconds and then opaque white for _blinkDelay
 * seconds. With the defaults that is 3 × (0.2 + 0.2) = 1.2 seconds.
 */
using System.Collections;
using UnityEngine;

namespace LordAmbermaze.ObjectEffects
{
    public class Blinking : MonoBehaviour
    {
        [SerializeField]
        private int _blinkTimes = 3;

        [SerializeField]
        private float _blinkDelay = 0.2f;

        private Color _transparentColor = new Color(1, 1, 1, 0.5f);

        internal void Execute(SpriteRenderer[] allSprites)
        {
            StartCoroutine(BlinkingProcess(allSprites));
        }

        private IEnumerator BlinkingProcess(SpriteRenderer[] allSprites)
        {
            for (int i = 0; i < _blinkTimes; i++)
            {
                ChangeColor(allSprites, _transparentColor);
                yield return new WaitForSeconds(_blinkDelay);
                ChangeColor(allSprites, Color.white);
                yield return new WaitForSeconds(_blinkDelay);
            }

            // Only this component is removed, so the sprites and their GameObject stay in the
            // scene.
            Destroy(this);
        }

        private void ChangeColor(SpriteRenderer[] allSprites, Color color)
        {
            foreach (var sprite in allSprites)
            {
                iTween.ColorTo(sprite.gameObject, iTween.Hash("color", color, "time", 0));
            }
        }
    }
}
