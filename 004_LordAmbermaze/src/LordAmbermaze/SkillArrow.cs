/*
 * Bobs a UI arrow up and down by 8 units in an endless yoyo loop while the object is enabled. When
 * disabled, it kills the tween and restores the arrow's starting position.
 */
using DG.Tweening;
using UnityEngine;

namespace LordAmbermaze;

public class SkillArrow : MonoBehaviour
{
    [SerializeField] private RectTransform arrowRectTransform;
    [SerializeField] private float moveDuration = 1.0f;
    private Vector2 initPos;
    private Tween moveTween;
    private void OnEnable()
    {
        initPos = arrowRectTransform.anchoredPosition;
        MoveArrow();
    }

    private void OnDisable()
    {
        if (moveTween != null)
        {
            moveTween.Kill();
            moveTween = null;
        }
        
        arrowRectTransform.anchoredPosition = initPos;
    }

    private void MoveArrow()
    {
        // SetUpdate(true) makes the tween ignore Time.timeScale, so the arrow keeps moving while
        // the game is paused.
        moveTween = arrowRectTransform.DOAnchorPosY(8f, moveDuration).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetUpdate(true);        
    }
}
