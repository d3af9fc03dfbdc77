/*
 * Fills a divider image from empty to full, either over time after a delay or at once. Awake
 * empties the fill; InstantShow stops the running fill before forcing the full value.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace LordAmbermaze.UI.FinishStat
{
    public class DividerAnim : MonoBehaviour
    {
        Image image;
        Sequence mySequence;
        void Awake()
        {
            image = GetComponent<Image>();
            image.fillAmount = 0;
        }
        public void Show(float time, float dealy)
        {
            mySequence = DOTween.Sequence();
            mySequence.PrependInterval(dealy);
            mySequence.Append(image.DOFillAmount(1, time));
        }

        public void InstantShow()
        {
            mySequence.Kill();
            // Also kills tweens started on the image outside the sequence, so none can overwrite
            // the full fill afterwards.
            DOTween.Kill(image);
            image.fillAmount = 1;
        }

    }
}
