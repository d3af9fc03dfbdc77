/*
 * ILightRewardHelp variant with the same block, sprite and receive-crystal sequence as
 * LightRewardHelperMedium. When the animation ends it grants only one point of over-HP, an amount
 * fixed in code.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public class LightRewardHelperSmall : MonoBehaviour, ILightRewardHelp
    {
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
            PlayerState.AddOverHp(1);
            
            LightRewardSprite.Instance.OnFinishReward();
        }
    }
}
