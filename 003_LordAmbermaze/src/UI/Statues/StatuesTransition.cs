/*
 * Animates the carousel scroll with a separate strip of eight cards that is hidden between
 * transitions. Init stores the card prefab, creates the cards and hides the strip. Each transition
 * binds consecutive statues from a start index and highlights one card. It then places the strip,
 * tweens its X position with DOTween, and on completion hides it, resets its position and invokes
 * the callback. StatueCardsPanel uses that callback to rebind its own cards.
 */
using DG.Tweening;
using LordAmbermaze.Player.Statues;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.UI.Statues
{
    public class StatuesTransition : MonoBehaviour
    {
        [SerializeField]
        private Transform panel;
        [SerializeField]
        private float _transitionTime = 1f;
        private RectTransform panelRectTransform;
        private List<StatueCard> cardsList = new List<StatueCard>();
        private GameObject cardPrefab;
        private void CreateCards()
        {
            for (int i = 0; i < 8; i++)
            {
                var card = Instantiate(cardPrefab, panel).GetComponent<StatueCard>();
                cardsList.Add(card);
            }
        }

        internal void Init(GameObject cardPrefab)
        {
            this.cardPrefab = cardPrefab;
            panelRectTransform = GetComponent<RectTransform>();
            CreateCards();
            panel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Same wraparound as the panel's offset: below zero, Count is added once, and otherwise
        /// the modulo is taken.
        /// </summary>
        private int GetCurIdOffset(int curStartId, int delta)
        {
            List<Statue> statues = Player.State.GameMaster.PlayerSystem.StatuesManager.Statues;
            int val = curStartId + delta;
            if (val < 0) return statues.Count + val;
            return val % statues.Count;
        }

        public void TransitionLeft(int startId, Action callback)
        {
            // The strip starts at the visible layout's first statue and slides left by 975. Card 4
            // is highlighted, which is statue startId + 4, the one being selected.
            Transition(startId, Vector2.zero, -975, callback, 4);
        }

        public void TransitionRight(int startId, Action callback)
        {
            // The strip starts three statues earlier and at X -975, so its cards 3 to 7 stand
            // where the visible panel was. It slides to 0, ending on the new layout with card 3,
            // statue startId, highlighted.
            Transition(GetCurIdOffset(startId, -3), new Vector2(-975, 0), 0, callback, 3);
        }

        private void Transition(int startId, Vector2 initAnchor, float targetPos, Action callback, int activeCard)
        {
            UpdateCards(startId, activeCard);
            panelRectTransform.anchoredPosition = initAnchor;
            panel.gameObject.SetActive(true);
            // SetUpdate(true) makes the tween run on unscaled time, so it still plays when
            // Time.timeScale is 0.
            panelRectTransform.DOAnchorPosX(targetPos, _transitionTime).SetEase(Ease.InOutQuad).SetUpdate(true)
               .OnComplete(() => {
                  panel.gameObject.SetActive(false);
                  panelRectTransform.anchoredPosition = Vector2.zero;
                  callback?.Invoke();
               });
        }

        /// <summary>
        /// Card i gets statue (stardId + i) with wraparound. Only the card at activeCard is
        /// highlighted; the default -1 highlights none.
        /// </summary>
        void UpdateCards(int stardId = 0, int activeCard = -1)
        {
            List<Statue> statues = Player.State.GameMaster.PlayerSystem.StatuesManager.Statues;
            for (int i = 0; i < cardsList.Count; i++)
            {
                var card = cardsList[i];
                int curId = GetCurIdOffset(stardId, i);

                var statue = statues[curId];

                card.SetStatue(statue);
                card.SetSelection(i == activeCard);
            }
        }
    }
}
