/*
 * Plays the crystal-receive sequence with a configured sprite; when it ends, claims the reward and
 * closes the light reward display.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.Cutscenes
{
    public class SkillReward : MonoBehaviour
    {
        [SerializeField]
        private Reward _reward;
        [SerializeField]
        private Sprite sprite;
        [SerializeField]
        private bool cutsceneDialog;

        public void Execute() {
            LordAmbermaze.DropRewards.LightRewardSprite.Instance.SetSprite(sprite);
            Singleton<TeleportConnector>.Instance.PlayReceiveCrystal(OnReceiveSkill);
        }

        void OnReceiveSkill() {
            _reward?.Claim();
            LordAmbermaze.DropRewards.LightRewardSprite.Instance.OnFinishReward();
            // Only in cutscene use does this advance the cutscene; otherwise no
            // CutsceneStepFinished is raised.
            if (cutsceneDialog)
            {
                EventManager.TriggerEvent(EventList.CutsceneStepFinished);
            }
        }
    }
}
