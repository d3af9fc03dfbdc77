/*
 * Pulses an Image's alpha between 1.0 and 0.2 while enabled, restarting at full opacity on each
 * enable and killing the tween on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
public class ImageOpacityLooper : MonoBehaviour
{
    private Image image;
    private Tween opacityTween;
    private float fadeDuration = 1.0f;
    private float minAlpha = 0.2f;
    private float maxAlpha = 1.0f;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    private void OnEnable()
    {
        StartOpacityLoop();
    }

    private void OnDisable()
    {
        StopOpacityLoop();
    }

    private void StartOpacityLoop()
    {
        var newColor = image.color;
        newColor.a = maxAlpha;
        image.color = newColor;

        // Yoyo with -1 loops fades down and back up endlessly, one second per half;
        // SetUpdate(true) uses unscaled time, so it keeps pulsing when timeScale is zero.
        opacityTween = image.DOFade(minAlpha, fadeDuration)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine)
            .SetUpdate(true);
    }

    private void StopOpacityLoop()
    {
        if (opacityTween != null && opacityTween.IsActive())
        {
            opacityTween.Kill();
        }
    }
}
