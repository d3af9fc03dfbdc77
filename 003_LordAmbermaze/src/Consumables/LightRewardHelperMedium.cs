/*
 * ILightRewardHelp variant that runs the same block, sprite and receive-crystal sequence. When the
 * animation ends it grants one point of over-HP and 5 armor through the player system, then
 * finishes the reward sprite.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player;
using LordAmbermaze.ScenesManagement;
using LordAmbermaze.Depot;
using UnityEngine;
using LordAmbermaze.Player.State;

namespace LordAmbermaze.Consumables
{
    public class LightRewardHelperMedium : MonoBehaviour, ILightRewardHelp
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
            // Both amounts are fixed in code rather than serialized.
            PlayerState.AddOverHp(1);
            GameMaster.PlayerSystem.ArmorManager.TakeArmor(5);
            
            LightRewardSprite.Instance.OnFinishReward();
        }
    }
}
