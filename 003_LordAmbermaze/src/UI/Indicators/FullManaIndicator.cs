/*
 * Pops a text above its start position whenever the full-mana event fires. The text rises .7 units
 * while fading in, holds, then sinks back while fading out. Start subscribes to the event, records
 * the local start position and hides the text.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.UI.Indicators
{
    public class FullManaIndicator : MonoBehaviour, IIndicator
    {
        private Color invisible = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
        private Vector3 _initPos;
        [SerializeField] private TMPro.TextMeshPro _textMesh;
        public void Show()
        {
            var sequence = DOTween.Sequence();
            // Zero-duration moves and fades reset the indicator before each run, so a new event
            // restarts from hidden.
            transform.DOMoveY(0, 0);
            _textMesh.DOColor(invisible, 0);
            sequence.Append(transform.DOLocalMoveY(_initPos.y + 0.7f, 0.3f));
            sequence.Join(_textMesh.DOColor(Color.white, 0.3f));
            sequence.AppendInterval(0.5f);
            sequence.Append(transform.DOLocalMoveY(_initPos.y, 0.3f));
            sequence.Join(_textMesh.DOColor(invisible, 0.3f));
        }
        void Start()
        {
            EventManager.StartListening(EventList.FullMana, Show);
            _initPos = transform.localPosition;
            _textMesh.DOColor(invisible, 0);
        }
    }
}
