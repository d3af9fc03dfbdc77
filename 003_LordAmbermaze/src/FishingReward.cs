/*
 * Shows a reward sprite through the shared crystal-receive animation. CheckReward blocks Stop, and
 * OnAnimEnd releases the block and finishes the reward display.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze
{
    public class FishingReward : MonoBehaviour
    {
        [SerializeField]
        private Sprite sprite;
        public void CheckReward()
        {
            CommonBlocker.Block(CommonBlocks.Stop);

            LightRewardSprite.Instance.SetSprite(sprite);
            TeleportConnector.Instance.PlayReceiveCrystal(OnAnimEnd);
        }

        private void OnAnimEnd()
        {
            CommonBlocker.Unblock(CommonBlocks.Stop);

            LightRewardSprite.Instance.OnFinishReward();
        }
    }
}
