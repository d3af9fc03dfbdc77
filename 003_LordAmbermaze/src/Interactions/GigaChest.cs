/*
 * Secret chest that, once opened, grants a crystal, counts a found secret and spawns its child
 * drop rewards. Start replays the open trigger when the saved id is already used, and Activate
 * opens it with a sound and marks it unavailable. OnOpened blocks UI input and plays the crystal
 * hand-off, whose callback OnReceiveCrystal unblocks UI, claims both rewards, saves the id and
 * creates each drop reward. LocksImages pairs a key item type with its sprite.
 */
using System;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.ScenesManagement;
using Enums = LordAmbermaze.Core.Enums;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
    [Serializable]
    public class LocksImages
    {
        public ItemType Key;
        public Sprite Sprite;
    }

    public class GigaChest : UUID, IInteractable
    {
        
        /// <summary>
        /// When set, save_id returns without calling the base, so the id is not saved.
        /// </summary>
        [SerializeField] private bool _isTutor;
        protected Animator _anim;

        private IDropReward[] _dropRewards;
        
        protected static readonly int Open = Animator.StringToHash("open");
        public bool Available { get; protected set; } = true;

        public InteractibleType InteractType => InteractibleType.kickable;

        public Vector2 Pos => transform.position;

        private void Start()
        {
            _anim = GetComponent<Animator>();
            _dropRewards = GetComponentsInChildren<IDropReward>();
            _anim.enabled = false;
            if (used_id())
            {
                OnActivate();
            }

            _anim.enabled = true;
        }
        
        public override void save_id()
        {
            if (_isTutor)
                return;
                
            base.save_id();
        }

        public virtual void Activate()
        {
            OnActivate();
            SoundManager.PlaySound(SoundType.GigaOpens);
        }

        void OnActivate()
        {
            Available = false;
            _anim.SetTrigger(Open);
        }

        public void OnOpened()
        {
            CommonBlocker.Block(CommonBlocks.UI);
            LightRewardSprite.Instance.ReturnCrystal();
            TeleportConnector.Instance.PlayReceiveCrystal(OnReceiveCrystal);
        }

        private void OnReceiveCrystal()
        {
            // Unblocked first, pairing the Block placed in OnOpened.
            CommonBlocker.Unblock(CommonBlocks.UI);
            new Reward(StorageType.Lighter, ResType.Crystal, 1).Claim();
            new Reward(StorageType.Counters, Enums.CommonCounters.LevelSecretFound, 1).Claim();
            // Saved only after both rewards have been claimed.
            save_id();
            SoundManager.PlaySound(SoundType.GigaItemsGot);

            foreach (IDropReward dropReward in _dropRewards)
            {
                dropReward.CreateReward();
            }
        }
    }
}
