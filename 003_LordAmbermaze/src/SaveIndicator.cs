/*
 * Flashes a text and an image each time EventName fires; subclasses change only which event
 * triggers it. Awake hides both instantly, and Start subscribes to the event.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze
{
    public class SaveIndicator : MonoBehaviour
    {
        private TextMeshProUGUI _textMesh;
        private Image _image;
        
        private Sequence mySequence;

        protected virtual string EventName => WELSANIA.Core.CommonEventList.SaveCheckPoint;
        void Awake()
        {
            _textMesh = GetComponentInChildren<TextMeshProUGUI>();
            _image = GetComponentInChildren<Image>();

            _textMesh.DOFade(0, 0);
            _image.DOFade(0, 0);
        }
        protected void Start()
        {
            WELSANIA.Core.EventManager.StartListening(EventName,ShowIndicator);
        }
        
        protected void ShowIndicator()
        {
            // A new event kills the running sequence and snaps both back to invisible, so the
            // flash restarts from zero.
            if (mySequence is not null)
            {
                DOTween.Kill(mySequence);
                _textMesh.DOFade(0, 0);
                _image.DOFade(0, 0);
            }
        
            mySequence = DOTween.Sequence();

            // Four yoyo loops of 0.7 seconds last 2.8 seconds in all and end back at alpha 0. The
            // text peaks at alpha 1 and the image at 0.5.
            mySequence.Append(_textMesh.DOFade(1, 0.7f)
                .SetEase(Ease.InOutSine)
                .SetLoops(4, LoopType.Yoyo));
            
            mySequence.Join(_image.DOFade(0.5f, 0.7f)
                .SetEase(Ease.InOutSine)
                .SetLoops(4, LoopType.Yoyo));
        }

    }
}
