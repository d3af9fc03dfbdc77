/*
 * Handles giving presents to a character and the exclamation mark that advertises it, all driven
 * by three Storage counters: items found, presents given and a romancing-available flag. The mark
 * is recomputed on enable and whenever any of those counters raises its change event. GivePresent
 * plays a tween sequence whose callbacks do the work: CreateHeart claims the present counter and
 * unblocks input midway, and for a first present given before romancing is available it waits for
 * RomancingFinished to run an early dialog.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
    public class RomancingPresentInteraction : MonoBehaviour
    {
        [SerializeField] private GameObject presentPrefab;
        [SerializeField] private GameObject heartParticlesPrefab;
        [SerializeField] private Sprite image;
        [SerializeField] private string rewardCounter;
        [SerializeField] private string itemCounter;
        [SerializeField] private string romancingAvailableCounter;
        [SerializeField] private Transform presentDestinationTransform;
        [SerializeField] private GameObject exclamination;
        [SerializeField] private DialogAction dialogAction;
        /// <summary>
        /// Claimed once the early dialog has run; earlyRomancingCondition reads the same counter
        /// and gates that dialog.
        /// </summary>
        private Reward earlyRomancingReward = new Reward(WELSANIA.Core.StorageType.Counters, "early_reward_dialog");
        private Condition earlyRomancingCondition = new Condition(WELSANIA.Core.StorageType.Counters, "early_reward_dialog", 0);

        private void Awake()
        {
            // Without a destination, the present flies to this object's own position.
            if (presentDestinationTransform == null)
            {
                presentDestinationTransform = transform;
            }
        }

        private void OnEnable()
        {
            // Refreshed first so the mark is correct before any counter event arrives.
            RefreshExclamination();
            EventManager.StartListening("counters:" + rewardCounter, OnCounterChanged);
            EventManager.StartListening("counters:" + itemCounter, OnCounterChanged);
            EventManager.StartListening("counters:" + romancingAvailableCounter, OnCounterChanged);
        }

        private void OnDisable()
        {
            EventManager.StopListening("counters:" + rewardCounter, OnCounterChanged);
            EventManager.StopListening("counters:" + itemCounter, OnCounterChanged);
            EventManager.StopListening("counters:" + romancingAvailableCounter, OnCounterChanged);
            // Also drops any RomancingFinished subscription that CreateHeart left pending.
            EventManager.StopListening("RomancingFinished", OnRomancingFinished);
        }

        private void OnCounterChanged()
        {
            RefreshExclamination();
        }

        private bool RefreshExclamination()
        {
            var foundItems = FoundItems();
            var presentedItems = PresentedItems();
            var isVisible = IsVisible();
            // Example: 3 found and 2 presented with visibility on shows the mark; 2 found and 2
            // presented hides it.
            bool val = (foundItems > presentedItems) && isVisible;
            exclamination.SetActive(val);
            return (val);
        }

        public bool CouldGivePresent()
        {
            int curRewardCnt = (int)Storage.Instance.Get(rewardCounter);
            // Passes when the found-item counter is greater than the presented count, meaning at
            // least one found item has not yet been given.
            Condition condition = new Condition(WELSANIA.Core.StorageType.Counters, itemCounter, curRewardCnt,
                comparators.greater);
            return condition.Test();
        }

        public int FoundItems()
        {
            int curItemCnt = (int)Storage.Instance.Get(itemCounter);
            return (curItemCnt);
        }

        public int PresentedItems()
        {
            return (int)Storage.Instance.Get(rewardCounter);
        }

        public bool IsVisible()
        {
            Condition condition = new Condition(WELSANIA.Core.StorageType.Counters, romancingAvailableCounter, 1,
                comparators.equal);
            // Once any present has been given, the character stays visible even when the available
            // flag is not 1.
            return (condition.Test() || this.PresentedItems() > 0);
        }

        public void GivePresent()
        {
            // Input stays blocked until CreateHeart unblocks it, once the present reaches its
            // destination.
            CommonBlocker.Block(CommonBlocks.Romancing);
            var playerPos = GameMaster.BattleGround.PlayerNextPos;
            var present = Instantiate(presentPrefab, playerPos, Quaternion.identity);
            var pr = present.GetComponent<SpriteRenderer>();
            pr.sprite = image;
            // Zero-duration tweens make the present start invisible and at 0.2 scale.
            pr.DOFade(0.0f, 0.0f);
            var prt = present.transform;
            prt.DOScale(0.2f, 0.0f);
            // Timeline: fade in and grow together for 1 s, fly to the destination for 1 s and call
            // CreateHeart, then fade out and shrink together for 1 s and call GiveReward.
            var sequence = DOTween.Sequence();
            sequence.Append(pr.DOFade(1f, 1.0f));
            sequence.Join(prt.DOScale(1.0f, 1.0f));
            sequence.Append(prt.DOMove(presentDestinationTransform.position, 1.0f)
                .OnComplete(CreateHeart));

            sequence.Append(pr.DOFade(0f, 1.0f));
            sequence.Join(prt.DOScale(0.2f, 1.0f).OnComplete(GiveReward));
        }

        public void CreateHeart()
        {
            Instantiate(heartParticlesPrefab, presentDestinationTransform.position, Quaternion.Euler(0,0,70f), transform);
            // Claimed before the checks below, so they read the counter as it is after this claim.
            new Reward(WELSANIA.Core.StorageType.Counters, rewardCounter).Claim();
            CommonBlocker.Unblock(CommonBlocks.Romancing);
            if (PresentedItems() == 1 &&
                !new Condition(WELSANIA.Core.StorageType.Counters, romancingAvailableCounter, 1, comparators.equal).Test() &&
                earlyRomancingCondition.Test())
            {
                EventManager.StartListening("RomancingFinished", OnRomancingFinished);
            }
        }
        private void OnRomancingFinished()
        {
            // Re-checks the same three conditions as CreateHeart, since they may have changed
            // before the romancing ended; the listener is removed either way, so each subscription
            // runs the dialog at most once.
            if (PresentedItems() == 1 &&
                !new Condition(WELSANIA.Core.StorageType.Counters, romancingAvailableCounter, 1, comparators.equal).Test() &&
                earlyRomancingCondition.Test())
            {
                dialogAction?.Execute();
                earlyRomancingReward.Claim();
            }
            EventManager.StopListening("RomancingFinished", OnRomancingFinished);
        }

        private void GiveReward()
        {

        }
    }
}
