/*
 * Plays a floating text pop when the EstusRestored event fires, but only while PlayerState reports
 * estus as active. Start subscribes Show, records the resting local position and hides the text.
 * Each Show builds a DOTween sequence that lowers the text by 0.7 while fading it in to white over
 * 0.3 s, holds for 0.5 s, then moves it back and fades it out, 1.1 s in all.
 */
using DG.Tweening;
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Player;

namespace LordAmbermaze.UI.Indicators
{
    public class EstusRestoreIndicator : MonoBehaviour, IIndicator
    {
        private Vector3 _initPos;
        /// <summary>
        /// White with zero alpha, so the fades change only transparency and never the tint.
        /// </summary>
        Color invisible = new Color(
            Color.white.r,
            Color.white.g,
            Color.white.b,
            0);
       
        [SerializeField] private TextMeshPro _textMesh;

        public void Show()
        {
            // With estus inactive nothing is animated and the text stays invisible.
            if(PlayerState.IsEstusActive() == false)
            {
                return;
            }

            var sequence = DOTween.Sequence();
            transform.DOMoveY(0, 0);
            _textMesh.DOColor(invisible, 0);
            sequence.Append(transform.DOLocalMoveY(_initPos.y - 0.7f, 0.3f));
            sequence.Join(_textMesh.DOColor(Color.white, 0.3f));
            sequence.AppendInterval(0.5f);
            sequence.Append(transform.DOLocalMoveY(_initPos.y, 0.3f));
            sequence.Join(_textMesh.DOColor(invisible, 0.3f));
        }

        private void Start()
        {
            EventManager.StartListening(EventList.EstusRestored, Show);
            _initPos = transform.localPosition;
            _textMesh.DOColor(invisible, 0);
        }
    }
}
