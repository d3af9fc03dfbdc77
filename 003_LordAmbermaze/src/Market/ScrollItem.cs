/*
 * A shop scroll that sells the next unopened statue. It picks the lowest-Id statue up to
 * lastScrollId that is not yet opened, prices it at 500 gold plus 20 for each count stored under
 * the shared buy counter, and shows its translated description. When the player walks into the
 * detector, the item container rises a third of a unit; leaving returns it. Activate spends the
 * price and claims two locks, the statue's own lock and the shared counter, and any change to that
 * counter makes the scroll choose its next statue and reprice it.
 */
using DG.Tweening;
using UnityEngine;
using LordAmbermaze.Interactions;
using LordAmbermaze.Core;
using LordAmbermaze.Detectors;
using System.Collections.Generic;
using WELSANIA.Core;
using WELSANIA.Menu;
using LordAmbermaze.Animations;
using System.Linq;
using LordAmbermaze.LocalizationText;
using static LordAmbermaze.Player.State.GameMaster;
using LordAmbermaze.Player.Statues;
using UnityEngine.Events;
using StorageType = WELSANIA.Core.StorageType;

namespace LordAmbermaze.Market
{
    public class ScrollItem : MonoBehaviour, IInteractable
    {
        [SerializeField]
        private Transform _itemContainerTransform;

        [SerializeField]
        private GameObject _disableObBought;
        [SerializeField]
        private int lastScrollId;

        public InteractibleType InteractType => InteractibleType.poke;
        public Vector2 Pos => transform.position;
        private Animator _anim;

        private LordAmbermaze.Core.Price _price;
        private Core.Reward _reward;
        private Core.Reward _commonReward;

        private Player.Armors.ObjectDescription _itemDescription;
        private Prices.IItemPrice itemPrice;
        private Detectors.IDetector _detector;
        private Vector3 initPos;
        /// <summary>
        /// The name UpdateStatue reads for pricing, the name whose change event it listens on, and
        /// the target of _commonReward.
        /// </summary>
        private string buyStatuesLocksCounter = "Statue:lock:buy";
        public bool Available { get; private set; } = true;
        private Player.Statues.Statue statueToBuy;

        private void Awake()
        {
            _itemDescription = GetComponentInChildren<Player.Armors.ObjectDescription>();
            // The detector must sit on the same object as the description component, because it is
            // fetched from that object.
            _detector = _itemDescription.GetComponent<IDetector>();
            _detector.Init(OnEnter, OnExit);
            _anim = GetComponent<Animator>();
        }

        void Start()
        {
            // The rest position is captured here, so the enter and exit tweens always move
            // relative to where the container started.
            initPos = _itemContainerTransform.position;
            itemPrice = GetComponentInChildren<Prices.IItemPrice>();
            _commonReward = new Core.Reward(StorageType.Locks, buyStatuesLocksCounter);

            InitUpdateStatue();
        }

        private void InitUpdateStatue()
        {
            UpdateStatue();
            // With nothing to sell at startup the whole object is deactivated, and Unity then
            // calls OnDisable, which removes both listeners.
            if (!CouldBuy())
            {
                gameObject.SetActive(false);
            }
        }

        private void UpdateStatue()
        {
            SetStatueScroll();
            Translate();

            // When the last eligible statue is bought later on, the scroll stays active but hides
            // its parts and reports Available as false.
            if (!CouldBuy())
            {
                Available = false;
                _disableObBought.SetActive(false);
                _itemDescription.gameObject.SetActive(false);
                return;
            }

            float buyLocksCount = Depot.Storage.Instance.get(buyStatuesLocksCounter);
            _reward = new Core.Reward(StorageType.Locks, $"Statue:lock:{statueToBuy.Id}");
            // Example: three locks already counted gives 500 + 20 * 3 = 560 gold.
            _price = new LordAmbermaze.Core.Price(StorageType.Resources, ResType.Gold, 500 + 20 * (int)buyLocksCount);
            itemPrice.Init(_price);
        }

        public void OnEnable()
        {
            EventManager.StartListening("change_lang", Translate);
            EventManager.StartListening("counters:" + buyStatuesLocksCounter, UpdateStatue);
        }

        public void OnDisable()
        {
            EventManager.StopListening("change_lang", Translate);
            EventManager.StopListening("counters:" + buyStatuesLocksCounter, UpdateStatue);
        }

        private void OnEnter()
        {
            _itemContainerTransform.DOMove(initPos + Vector3.up / 3, .3f);
        }

        private void OnExit()
        {
            _itemContainerTransform.DOMove(initPos, .3f);
        }

        public Player.Statues.Statue SetStatueScroll()
        {
            List<Player.Statues.Statue> statues = PlayerSystem.StatuesManager.Statues;
// ReSharper disable once Unity.NoNullPatternMatching
            statueToBuy = statues
                .Where(statue => statue.Id <= lastScrollId)
                .OrderBy(statue => statue.Id)
                .FirstOrDefault(statue => !statue.IsStatueOpened());
            return statueToBuy;
        }

        public bool CouldBuy()
        {
            return statueToBuy != null;
        }

        private void Translate()
        {
            // Also runs on every language change, so it has to tolerate the case where there is no
            // statue to describe.
            var config = statueToBuy?.Conf;
// ReSharper disable once Unity.NoNullPatternMatching
            if (config == null)
            {
                return;
            }

            string description = config.Description.tr("Main");
            var objParams = Utils.ConvertParams(config.DescriptionParams);
            // The text is formatted inside a lambda, so SmartFormat fills in the parameters each
            // time the description asks for it.
            _itemDescription.SetText(() => { return SmartFormat.Smart.Format(description, objParams); });
        }

        public void Activate()
        {
            // The purchase goes through only when enough gold is held; otherwise the error
            // animation trigger and sound play and nothing is spent.
            if (_price.EnoughAmount())
            {
                SoundManager.PlaySound(SoundType.openStatueScroll);
                _price.Spend();
                _reward.Claim();
                // Claiming the shared counter changes the value that the next price calculation
                // reads.
                _commonReward.Claim();
            }
            else
            {
                _anim.SetTrigger(AnimParamName.Error);
                SoundManager.PlaySound(SoundType.Error);
            }
        }
    }
}
