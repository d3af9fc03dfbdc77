/*
 * Reward giver started from outside through ILightRewardHelp. ClaimReward raises
 * DisableArmorNotification, blocks RewardAnim, sets the reward sprite and plays the
 * receive-crystal animation. OnAnimEnd then unblocks and claims every reward in the serialized
 * array. Unlike LightRewardDrop it saves no id and raises no completion events.
 */
using Febucci.UI.Actions;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public interface ILightRewardHelp
    {
        void ClaimReward();
    }
    
    public class LightRewardHelper : MonoBehaviour, ILightRewardHelp
    {
        [SerializeField] 
        private bool _oneTimeReward;
        [SerializeField] 
        public Reward[] reward;
        [SerializeField]
        public DropType _dropType;

        [SerializeField] 
        private Sprite sprite;

        public void ClaimReward()
        {
            EventManager.TriggerEvent(EventList.DisableArmorNotification);
            
            CommonBlocker.Block(CommonBlocks.RewardAnim);
            LightRewardSprite.Instance.SetSprite(sprite);
            TeleportConnector.Instance.PlayReceiveCrystal(OnAnimEnd);
        }
        
        private void OnAnimEnd()
        {
            CommonBlocker.Unblock(CommonBlocks.RewardAnim);
            Reward.Claim(reward);
            LightRewardSprite.Instance.OnFinishReward();
        }
    }
}
