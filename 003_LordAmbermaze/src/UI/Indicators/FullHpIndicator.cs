/*
 * Plays a floating text pop each time the FullHp event fires. Start subscribes Show, records the
 * resting local position and hides the text. Each Show builds a DOTween sequence that raises the
 * text 0.7 while fading it in to white over 0.3 s, holds for 0.5 s, then returns it and fades it
 * out, 1.1 s in total.
 */
using DG.Tweening;
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;

namespace LordAmbermaze.UI.Indicators
{
    public class FullHpIndicator : MonoBehaviour, IIndicator
    {
        private Vector3 _initPos;
        Color invisible = new Color(
            Color.white.r,
            Color.white.g,
            Color.white.b,
            0);
       
        [SerializeField] private TextMeshPro _textMesh;


        public void Show()
        {
            var sequence = DOTween.Sequence();
            transform.DOMoveY(0, 0);
            _textMesh.DOColor(invisible, 0);
            // Offsets from the local Y recorded in Start: with a resting Y of 1, the text peaks at
            // 1.7 and then comes back to 1.
            sequence.Append(transform.DOLocalMoveY(_initPos.y+0.7f, 0.3f));
            sequence.Join(_textMesh.DOColor(Color.white, 0.3f));
            sequence.AppendInterval(0.5f);
            sequence.Append(transform.DOLocalMoveY(_initPos.y, 0.3f));
            sequence.Join(_textMesh.DOColor(invisible, 0.3f));
        }

        private void Start()
        {
            EventManager.StartListening(EventList.FullHp, Show);
            _initPos = transform.localPosition;
            _textMesh.DOColor(invisible, 0);
        }
    }
}
