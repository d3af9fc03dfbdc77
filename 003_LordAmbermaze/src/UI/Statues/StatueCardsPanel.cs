/*
 * Runs a five-card statue carousel over the player's statue list, wrapping at both ends. Init
 * creates the cards and pagination and binds the first layout, which starts one statue before
 * index 0, so statue 0 sits in slot 1. CustomUpdate reads input each frame and ignores it during
 * transitions. In approve mode, Back cancels and Use buys; otherwise left and right move the
 * selection, and Use opens approval for a clickable card. Moving onto an edge slot plays a
 * StatuesTransition and shifts the layout by three statues. A StatuesChange event rebinds the
 * cards.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player;
using LordAmbermaze.Player.Statues;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.UI.Statues
{
    
    public class StatueCardsPanel : MonoBehaviour
    {
        public GameObject cardPrefab;
        [SerializeField]
        private GameObject[] approveObjs;
        [SerializeField]
        private StatueCard approveCard;
        [SerializeField]
        private Pagination pagination;
        /// <summary>
        /// Card slots in panel order. Slots 0 and 4 are the edge cards; pagination marks slots 1 to
        /// 3.
        /// </summary>
        private List<StatueCard> cardsList = new List<StatueCard>();
        /// <summary>
        /// Slot index of the selected card; -1 highlights no card until OnActivate sets 1.
        /// </summary>
        private int selectedId = -1;
        /// <summary>
        /// Statue index shown in slot 0. Every other slot is offset from it with wraparound.
        /// </summary>
        private int curStartId = 0;
        private bool inTransition = false;
        private IStatuesWindow manager;
        [SerializeField]
        private Transform _panel;
        [SerializeField]
        private StatuesTransition _statuesTransition;

        private void OnEnable()
        {
            EventManager.StartListening(EventList.StatuesChange, OnStatuesChange);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.StatuesChange, OnStatuesChange);
        }

        private void OnStatuesChange()
        {
            UpdateCards(curStartId);
        }

        /// <summary>
        /// Creates exactly five slots; MoveSelection's edge checks at 0 and 4 and its reset values
        /// 1 and 3 depend on that count.
        /// </summary>
        void CreateCards()
        {
            for (int i = 0; i < 5; i++)
            {
                var card = Instantiate(cardPrefab, _panel).GetComponent<StatueCard>();
                cardsList.Add(card);
            }
        }

        internal void Init(IStatuesWindow manager)
        {
            this.manager = manager;
            SetApproveObjs(false);
            CreateCards();
            CreatePagination();
            UpdateCards(GetCurIdOffset(-1));
            _statuesTransition.Init(cardPrefab);
        }

        private void CreatePagination()
        {
            var statues = Player.State.GameMaster.PlayerSystem.StatuesManager.GetStatues();
            pagination.Init(statues.Count);
        }

        /// <summary>
        /// Binds slot i to statue (stardId + i) with wraparound and reports the three middle statue
        /// indices to pagination. Example: 10 statues and stardId 8 give slots 8, 9, 0, 1, 2, and
        /// pagination receives 9, 0, 1. With fewer than five statues, indices repeat through the
        /// modulo.
        /// </summary>
        void UpdateCards(int stardId = 0)
        {
            curStartId = stardId;
            List<Statue> statues = Player.State.GameMaster.PlayerSystem.StatuesManager.GetStatues();
            List<int> ids = new List<int>();
            for (int i = 0; i < cardsList.Count; i++)
            {
                var card = cardsList[i];
                int curId = GetCurIdOffset(i);

                var statue = statues[curId];
                if (i != 0 && i != cardsList.Count - 1) ids.Add(curId);

                card.SetStatue(statue);
            }

            pagination.SetActive(ids.ToArray());
            OnSelect();
        }

        /// <summary>
        /// Example with 10 statues: curStartId 0 and delta -1 give 9, and curStartId 8 and delta 3
        /// give 1. Count is added only once below zero, so the result stays in range only while
        /// curStartId + delta &gt;= -Count.
        /// </summary>
        private int GetCurIdOffset(int delta)
        {
            List<Statue> statues = Player.State.GameMaster.PlayerSystem.StatuesManager.GetStatues();
            int val = curStartId + delta;
            if (val < 0) return statues.Count + val;
            return val % statues.Count;
        }

        /// <summary>
        /// Instantiates one card per statue under this transform and appends each to cardsList.
        /// </summary>
        public void PopulateCards()
        {
            var statues = Player.State.GameMaster.PlayerSystem.StatuesManager.GetStatues();
            foreach (var statue in statues)
            {
                var card = Instantiate(cardPrefab, transform).GetComponent<StatueCard>();
                card.SetStatue(statue);

                cardsList.Add(card);
            }
        }

        internal void CustomUpdate()
        {
            if (inTransition) return;

            bool useButton = ButtonWrap.GetButtonDown(CommonButtons.Use) || ButtonWrap.GetButtonDown(CommonButtons.Jump);
            bool backButton = ButtonWrap.GetButtonDown(CommonButtons.Back) || ButtonWrap.GetButtonDown(CommonButtons.Exit);

            // Returns after handling approve input, so navigation cannot move the selection while
            // a purchase is being confirmed.
            if (manager.needApprove)
            {
                if (backButton)
                     ClearApprove();
                else if(useButton)
                     Approve();
                return;
            }

            if (ButtonWrap.IsAxisDown(Direction.Right))
                MoveSelection(1);
            else if (ButtonWrap.IsAxisDown(Direction.Left))
                MoveSelection(-1);

            if (useButton)
                OnClick();
        }

        /// <summary>
        /// Cards that are not clickable are ignored. approveCard is bound to the same statue and
        /// moved to the selected card's local position, so it overlays that card.
        /// </summary>
        internal virtual void OnClick()
        {
            var card = cardsList[selectedId];

            if (!card.CouldClick()) return;

            approveCard.SetStatue(card.Statue);
            approveCard.OnClick(true);
            approveCard.gameObject.transform.localPosition = card.gameObject.transform.localPosition;

            SetApproveObjs(true);
            manager.NeedApprove(true);
        }

        private void SetApproveObjs(bool show)
        {
            foreach (var g in approveObjs)
            {
                g.gameObject.SetActive(show);
            }
        }

        private void ClearApprove()
        {
            SetApproveObjs(false);
            manager.NeedApprove(false);
        }

        /// <summary>
        /// card.Buy raises StatuesChange, which rebinds every slot through OnStatuesChange.
        /// OnSelect then reapplies the highlight and button states.
        /// </summary>
        private void Approve()
        {
            var card = cardsList[selectedId];
            card.Buy();
            ClearApprove();
            OnSelect();
        }

        /// <summary>
        /// Example: moving right from slot 3 reaches 4, which starts TransitionLeft and resets the
        /// selection to 1. Moving left from slot 1 reaches 0, which starts TransitionRight and
        /// resets it to 3. Either way, the statue moved onto stays selected after the layout shifts
        /// by three.
        /// </summary>
        private void MoveSelection(int selectionDelta)
        {
            selectedId += selectionDelta;
            selectedId = Mathf.Clamp(selectedId, 0, cardsList.Count - 1);
            if (selectedId == 0)
            {
                TransitionRight();
                selectedId = 3;
            }
            else if (selectedId == 4)
            {
                TransitionLeft();
                selectedId = 1;
            }
            OnSelect();

        }

        /// <summary>
        /// The panel is hidden and input locked while the transition strip animates. The callback
        /// advances curStartId by 3; for start s, the new slot 1 shows statue s + 4, the one the
        /// selection moved to.
        /// </summary>
        private void TransitionLeft()
        {
            _panel.gameObject.SetActive(false);
            inTransition = true;
            _statuesTransition.TransitionLeft(curStartId, () =>
            {
                inTransition = false;
                curStartId = GetCurIdOffset(3);
                UpdateCards(curStartId);
                _panel.gameObject.SetActive(true);
            });
        }
        /// <summary>
        /// The callback moves curStartId back by 3, so the statue from the old slot 0 lands in slot
        /// 3, where the selection was reset.
        /// </summary>
        private void TransitionRight()
        {
            _panel.gameObject.SetActive(false);
            inTransition = true;
            _statuesTransition.TransitionRight(curStartId, () =>
            {
                inTransition = false;
                curStartId = GetCurIdOffset(-3);
                UpdateCards(curStartId);
                _panel.gameObject.SetActive(true);
            });
        }

        private void OnSelect()
        {
            for (int i = 0; i < cardsList.Count; i++)
            {
                cardsList[i].SetSelection(i == selectedId);
            }
        }

        /// <summary>
        /// Resets the selection to slot 1 and rebinds at the current start.
        /// </summary>
        internal void OnActivate()
        {
            selectedId = 1;
            UpdateCards(curStartId);
            OnSelect();
        }
    }
}
