/*
 * Shows a localized text below its start position for events set in the inspector, one message at
 * a time. Each SculptorIndicatorEl binds an event name to a localization key and forwards the
 * event to Show. OnEnable subscribes the elements and OnDisable unsubscribes them. Show kills any
 * running sequence, sets the text and font, sinks the text .7 units while fading it in, holds,
 * then returns it while fading out.
 */
using System;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.UI.Indicators
{
    [Serializable]
    public class SculptorIndicatorEl
    {
        public string localizationKey;
        public string watchEvent;
        private SculptorIndicator manager;
        public void Init(SculptorIndicator manager)
        {
            this.manager = manager;
        }
        public void Show()
        {
            manager.Show(localizationKey);
        }
        public void Watch()
        {
            EventManager.StartListening(watchEvent, Show);
        }
        public void Unwatch()
        {
            EventManager.StopListening(watchEvent, Show);
        }
    }

    public class SculptorIndicator : MonoBehaviour
    {
        private Color invisible = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
        public SculptorIndicatorEl[] elements;
        private Vector3 _initPos;
        [SerializeField] private TMPro.TextMeshPro _textMesh;
        private Sequence prevSequence;
        public void Show(string localizationKey)
        {
            // A new event cuts off the running message, so two sequences never move the same text.
            if (prevSequence != null)
            {
                prevSequence.Kill();
            }
            _textMesh.text = KeyMultiLocalization.tr(localizationKey, "Biom0");
            _textMesh.font = MultiLocalization.Instance.getCurrentFont();
            var sequence = DOTween.Sequence();
            transform.DOMoveY(0, 0);
            _textMesh.DOColor(invisible, 0);
            sequence.Append(transform.DOLocalMoveY(_initPos.y - 0.7f, 0.3f));
            sequence.Join(_textMesh.DOColor(Color.white, 0.3f));
            sequence.AppendInterval(0.5f);
            sequence.Append(transform.DOLocalMoveY(_initPos.y, 0.3f));
            sequence.Join(_textMesh.DOColor(invisible, 0.3f)).OnComplete(() =>
            {
                // Clearing the reference on completion leaves nothing to kill for a finished
                // message.
                prevSequence = null;
            });
            prevSequence = sequence;
        }
        void Start()
        {
            // Read here, so movement is relative to the position the object has when it first
            // starts.
            _initPos = transform.localPosition;
            _textMesh.DOColor(invisible, 0);
        }
        void OnEnable()
        {
            foreach (var el in elements)
            { el.Init(this); el.Watch(); }
        }
        void OnDisable()
        {
            foreach (var el in elements)
                el.Unwatch();
        }
    }
}
