/*
 * Reward pickup claimed through the receive-crystal animation. Touching it as the player marks a
 * claim pending. The claim starts at once unless a parent IBlocker blocks Light; otherwise it
 * starts on the next TurnFinished event, which it listens to from Awake. OnAnimEnd saves the id,
 * unblocks RewardAnim, claims the reward and finishes the reward sprite. Unlike LightRewardDrop it
 * reports no drop take and registers nothing with DropsPositioner.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public class RomacingReward : ActiveObject
    {
        [SerializeField] 
        private Reward reward;

        [SerializeField] 
        private Sprite sprite;

        private bool _needClaimReward;
        private IBlocker _blocker;
        
        void Awake()
        {
            EventManager.StartListening(EventList.TurnFinished, CheckReward);
        }

        private void Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            
            if (used_id()) {
                gameObject.SetActive(false);
            }
        }

        protected override void Activate(Collider2D collider)
        {
            if (!collider.CompareTag("Player")) {
                return;
            }

            _needClaimReward = true;
            if (_blocker == null || _blocker.IsBlocked(Blocks.Light) == false)
                CheckReward();
          
            gameObject.SetActive(false);
        }
        
        private void CheckReward()
        {
            if (!_needClaimReward)
                return;

            // Cleared before anything else so a later TurnFinished cannot start the animation
            // twice.
            _needClaimReward = false;
            
            EventManager.StopListening(EventList.TurnFinished, CheckReward);
            
            CommonBlocker.Block(CommonBlocks.RewardAnim);
            LightRewardSprite.Instance.SetSprite(sprite);
            TeleportConnector.Instance.PlayReceiveCrystal(OnAnimEnd);
        }
        
        private void OnAnimEnd()
        {
            save_id();
            
            CommonBlocker.Unblock(CommonBlocks.RewardAnim);

            reward?.Claim();
            
            LightRewardSprite.Instance.OnFinishReward();
        }
    }
}
