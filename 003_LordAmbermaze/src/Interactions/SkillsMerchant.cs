/*
 * Runs a merchant the player pokes: activation gives a romancing present when one can be given,
 * otherwise it raises the shop-opening event named by OpenWindow and invokes a serialized event.
 * Start initialises the active market item containers and subscribes to the skill-obtain and
 * skill-buy events. Each skill-obtain event goes through ActivateSkill, which plays the
 * light-reward animation, grants the skill when it ends and later announces the purchase.
 * Subclasses change the window event and availability.
 */
using System;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Effects;
using LordAmbermaze.Market;
using LordAmbermaze.ObjectEffects;
using LordAmbermaze.Player.State;
using LordAmbermaze.ScenesManagement;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Interactions
{
    public class SkillsMerchant : MonoBehaviour, IInteractable
    {
        [SerializeField] public MarketItem[] _items;
        /// <summary>
        /// Taken from the same GameObject in Awake and may be null, which Activate checks.
        /// </summary>
        protected RomancingPresentInteraction _romancingInteraction;

        private Animator _anim;

        public Sprite lightingSprite;
        public Sprite timeStopSprite;
        public Sprite aroundAttackSprite;
        /// <summary>
        /// Invoked when the merchant is hit by an explosion.
        /// </summary>
        [SerializeField] private UnityEvent _bombMonolog;
        [SerializeField] private UnityEvent _event;

        private IBattleCollider _collider;
        private TileData tileData;
        private BattleGround battleGround;
        private static readonly int Active = Animator.StringToHash("active");
        public virtual string OpenWindow => EventList.OpenSkillsShop;


        public InteractibleType InteractType => InteractibleType.poke;
        public Vector2 Pos => transform.position;

        void Awake()
        {
            _anim = GetComponentInChildren<Animator>();
            _collider = GetComponentInChildren<IBattleCollider>();
            _romancingInteraction = GetComponent<RomancingPresentInteraction>();
            _anim.enabled = true;
        }

        protected virtual void Start()
        {
            foreach (var item in _items)
            {
                // Only containers whose GameObject is active are initialised; the same filter
                // applies when refreshing after a purchase.
                if (item.MarketItemContainer.gameObject.activeSelf)
                {
                    item.MarketItemContainer.Init(item);
                }
            }

            EventManager.StartListening("ObtainSkillAroundAttack", ObtainSkillAroundAttack);
            EventManager.StartListening("ObtainSkillLighting", ObtainSkillLighting);
            EventManager.StartListening("ObtainSkillTimeStop", ObtainSkillTimeStop);
            EventManager.StartListening(WELSANIA.Core.CommonEventList.SkillBuy, OnSkillBuy);
        }

        private void OnDisable()
        {
            EventManager.StopListening("ObtainSkillAroundAttack", ObtainSkillAroundAttack);
            EventManager.StopListening("ObtainSkillLighting", ObtainSkillLighting);
            EventManager.StopListening("ObtainSkillTimeStop", ObtainSkillTimeStop);
            EventManager.StopListening(WELSANIA.Core.CommonEventList.SkillBuy, OnSkillBuy);
        }

        private void ObtainSkillAroundAttack()
        {
            // Each skill-obtain event maps to a fixed skill id and to the sprite shown during the
            // reward animation.
            ActivateSkill(10, aroundAttackSprite);
        }

        private void ObtainSkillLighting()
        {
            ActivateSkill(14, lightingSprite);
        }

        private void ObtainSkillTimeStop()
        {
            ActivateSkill(15, timeStopSprite);
        }

        private void OnSkillBuy()
        {
            foreach (var item in _items)
            {
                if (item.MarketItemContainer.gameObject.activeSelf)
                {
                    // Any skill purchase refreshes every active container, not only the one
                    // bought.
                    item.MarketItemContainer.UpdateItem();
                }
            }
        }
        
        public void ActivateSkill(int skillId, Sprite sprite)
        {
            // After 0.1 s the reward animation starts; the skill is obtained only in its end
            // callback.
            Utils.SetTimeOut(() =>
            {
                StartLightReward(() =>
                {
                    GameMaster.PlayerSystem.SkillsManager.GetSkill(skillId).Obtain();
                }, sprite);
            }, 0.1f);

            // This second timer runs independently of the animation, so the bought and
            // delayed-tutor events fire 3.6 s after the call whether or not the animation has
            // finished.
            Utils.SetTimeOut(() =>
            {
                EventManager.TriggerEvent("Skill:bought:" + skillId);
                EventManager.TriggerEvent("StartDelayedTutor");
            }, 3.6f);
        }

        private void StartLightReward(Action callback, Sprite sprite)
        {
            // ReceiveLight stays blocked until OnAnimEnd, which the crystal animation calls on
            // completion.
            CommonBlocker.Block(CommonBlocks.ReceiveLight);
            LightRewardSprite.Instance.SetSprite(sprite);
            Singleton<TeleportConnector>.Instance.PlayReceiveCrystal(() => OnAnimEnd(callback));
        }

        private void OnAnimEnd(Action callback)
        {
            // Unblocks and clears the reward sprite before running the callback, so the skill is
            // obtained after input is released.
            CommonBlocker.Unblock(CommonBlocks.ReceiveLight);
            LightRewardSprite.Instance.OnFinishReward();
            callback?.Invoke();
        }
        
        public virtual void Activate()
        {
            // A present that can be given takes priority over opening the shop.
            if (_romancingInteraction != null && _romancingInteraction.CouldGivePresent())
            {
                _romancingInteraction.GivePresent();
            }
            else
            {
                EventManager.TriggerEvent(OpenWindow);
                _event?.Invoke();
            }
        }

        /// <summary>
        /// The setter is private and never called here, so a base merchant stays available;
        /// WitchMerchant overrides this.
        /// </summary>
        public virtual bool Available { get; private set; } = true;

        public void TeleportDepature()
        {
            // Teleport effect first, then 0.3 s later the object's teleport effect plus a second
            // effect at the same spot.
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.teleport2, transform.position);
            Utils.SetTimeOut(() =>
            {
                Singleton<ObjectsEffectManager>.Instance.AddEffect(gameObject, ObjectEffectType.teleport);
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.teleport, transform.position);
            }, 0.3f);
        }

        public void GetHit(DamageDetails damage)
        {
            // Only explosion and self-explosion damage trigger the monolog; other hits are
            // ignored.
            if (damage.DamageType == DamageType.Explosion || damage.DamageType == DamageType.SelfExplosion)
            {
                _bombMonolog?.Invoke();
            }
        }

        


    }
}
