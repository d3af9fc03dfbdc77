/*
 * Pickup whose reward plays the receive-crystal animation before being granted. Touching it as the
 * player reports the take and marks a claim as pending. The claim starts at once unless a parent
 * IBlocker blocks Light; in that case it waits for the next TurnFinished event, which CheckReward
 * listens to from Awake. CheckReward and ClaimReward both block RewardAnim and start the
 * animation. OnAnimEnd saves the id, unblocks, grants the rewards and raises completion events.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public class LightRewardDrop : ActiveObject
    {
        [SerializeField] 
        private bool _oneTimeReward;
        [SerializeField] 
        public Reward reward;
        [SerializeField]
        private Reward scrollReward = new Reward(StorageType.Fighting, "scroll_take", 1);
        [SerializeField]
        public DropType _dropType;

        [SerializeField] 
        private Sprite sprite;

        private bool _needClaimReward;
        private IBlocker _blocker;

        void Awake()
        {
            EventManager.StartListening(EventList.TurnFinished, CheckReward);
        }

        private IEnumerator Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            
            // A used id hides the object only when the reward is one-time; otherwise the object
            // stays active.
            if (used_id() && _oneTimeReward) {
                gameObject.SetActive(false);
            }
            else {
                yield return new WaitForSeconds(0.1f);

                var consAppear = GetComponentInParent<ConsumableAppear>();
                if (!consAppear.Show) {
                    DropsPositioner.Instance.Add(consAppear.gameObject.transform.position, consAppear.gameObject);
                }
            }
        }

        protected override void Activate(Collider2D collider)
        {
            if (!collider.CompareTag("Player")) {
                return;
            }

            DropsManager.Instance.OnDropTake(_dropType, transform.position.Normalized());
            
            _needClaimReward = true;
            if (_blocker == null || _blocker.IsBlocked(Blocks.Light) == false)
                CheckReward();
          
            // The object is hidden whether or not the claim waited. A pending claim is left to the
            // TurnFinished subscription, which is not removed here.
            gameObject.SetActive(false);
        }
        
        public void CheckReward()
        {
            if (!_needClaimReward)
                return;

            // Clearing the flag first makes repeated events or calls start the animation at most
            // once per pending claim.
            _needClaimReward = false;
            
            EventManager.StopListening(EventList.TurnFinished, CheckReward);

            CommonBlocker.Block(CommonBlocks.RewardAnim);
            LightRewardSprite.Instance.SetSprite(sprite);
            TeleportConnector.Instance.PlayReceiveCrystal(OnAnimEnd);
        }
        
        /// <summary>
        /// Starts the same animation without the pending flag or unsubscribing, and first raises
        /// DisableArmorNotification.
        /// </summary>
        public void ClaimReward()
        {
            EventManager.TriggerEvent(EventList.DisableArmorNotification);
            
            CommonBlocker.Block(CommonBlocks.RewardAnim);
            LightRewardSprite.Instance.SetSprite(sprite);
            TeleportConnector.Instance.PlayReceiveCrystal(OnAnimEnd);
        }
        
        private void OnAnimEnd()
        {
            save_id();
            CommonBlocker.Unblock(CommonBlocks.RewardAnim);
            reward?.Claim();
            if (_dropType == DropType.statues_scroll)
            {
                scrollReward?.Claim();
            }
           LightRewardSprite.Instance.OnFinishReward();
            EventManager.TriggerEvent(EventList.TargetCompleted);
            EventManager.TriggerEvent(EventList.CutsceneStepFinished);
        }
    }
}
