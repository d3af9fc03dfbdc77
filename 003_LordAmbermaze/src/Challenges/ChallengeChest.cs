/*
 * Animates the challenge chest and pays out its reward. Success and failure fire Animator triggers
 * during play, while the Init methods set bool parameters instead for a revisit. OnOpened grants a
 * crystal and then the child drop reward, holding the OpeningChest block until the crystal effect
 * calls back.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.Challenges
{
    public class ChallengeChest : MonoBehaviour, IChallengeChest
    {
        private static readonly int Open = Animator.StringToHash("open");
        private static readonly int Fail = Animator.StringToHash("fail");

        private Animator _anim;
        private IDropReward _dropReward;

        private void Awake()
        {
            _anim = GetComponent<Animator>();
            _dropReward = GetComponentInChildren<ChestDropReward>();
        }

        private void Activate()
        {
            _anim.SetTrigger(Open);
        }

        public void OnSuccess()
        {
            Activate();
        }

        public void OnFail()
        {
            _anim.SetTrigger(Fail);
        }

        private bool activated;

        /// <summary>
        /// Only the first call has any effect, and InitSucess sets the same flag, so a chest that
        /// was already passed never pays out again.
        /// </summary>
        public void OnOpened()
        {
            if (activated)
            {
                return;
            }

            activated = true;

            SoundManager.PlaySound(SoundType.OpeningChest);

            // Without a drop reward the sound still plays, but no crystal is given and nothing is
            // blocked.
            if (_dropReward != null)
            {
                CommonBlocker.Block(CommonBlocks.OpeningChest);
                Singleton<TeleportConnector>.Instance.PlayReceiveCrystal(OnReceiveCrystal);
            }
        }

        private void OnReceiveCrystal()
        {
            CommonBlocker.Unblock(CommonBlocks.OpeningChest);
            new Reward(StorageType.Global, ResType.Crystal).Claim();
            if (_dropReward != null)
            {
                _dropReward.CreateReward();
            }
        }

        public void InitFail()
        {
            _anim.enabled = false;
            _anim.SetBool("failed", true);
            _anim.enabled = true;
        }
        
        public void InitSucess()
        {
            activated = true;
            _anim.enabled = false;
            _anim.SetBool("open", true);
            _anim.enabled = true;
        }
    }
}
