/*
 * A one-shot switch that flips its active state when poked, or when hit while active, and drives
 * its linked walls and wall group from that state. Start rebuilds the state from save: a used
 * switch loads unavailable and flipped from its serialized value. After activation the walls
 * update 0.2 s later, and when ShowOtherScene is set the other scene is shown at the end of the
 * turn, with saving deferred to that view's callback.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Assets.Scripts.ScenesManagement;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.State;
using LordAmbermaze.ScenesManagement;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Interactions
{
    public class Switch : UUID, IInteractable, IDamageable
    {
        [SerializeField] private string _hint;
        [SerializeField] public bool haveExclamination;
        [SerializeField] private bool _isTutor;
        [SerializeField] private bool active;

        protected static readonly int activate = Animator.StringToHash("activate");
        [SerializeField] public SwitchableWall[] _walls;
        [SerializeField] private SwitchableWallGroup _wallGroup;
        /// <summary>
        /// Scene shown by OtherSceneShower when ShowOtherScene is set.
        /// </summary>
        [SerializeField] private int SceneId = -1;

        private bool initActive;
        protected Animator _anim;
        [SerializeField] private bool ShowOtherScene;
        [SerializeField] private string Prefix;

        [SerializeField] private UnityEvent onActivateEvent;

        [SerializeField] private GameObject exclamination;

        public InteractibleType InteractType => InteractibleType.poke;
        public Vector2 Pos => transform.position;
        public bool Available { get; protected set; } = true;

        private void Start()
        {
            _anim = GetComponentInChildren<Animator>();
            initActive = active;
            // The animator is disabled while the saved state is applied, then re-enabled.
            _anim.enabled = false;
            GetComponentInChildren<IBattleCollider>().Init(this);
            exclamination.SetActive(haveExclamination && !used_id());
            if (used_id())
            {
                Available = false;
                // Example: a switch serialized active and already used loads inactive, with its
                // walls set inactive.
                active = !initActive;
            }
            _anim.SetBool(activate, active);
            UpdateWalls();
            _anim.enabled = true;
        }

        public override void save_id()
        {
            // Tutorial switches never persist their use.
            if (_isTutor) return;
            base.save_id();
            if (ShowOtherScene)
            {
                EventManager.TriggerEvent(EventList.UpdateMapMarks);
            }
        }

        public virtual void Activate()
        {
            OnActivate();
            SoundManager.PlaySound(SoundType.SWITCH_FRONT);
        }

        private void OnActivate()
        {
            // Saving here happens only when turning an active switch off; with ShowOtherScene it
            // is deferred to the scene view's callback.
            if (active && !ShowOtherScene)
            {
                save_id();
            }

            Available = false;
            active = !active;
            _anim.SetBool(activate, active);
            WELSANIA.Core.Utils.SetTimeOut(AfterActivate, 0.2f);
            exclamination.SetActive(false);
            // The listener is removed in OnTurnFinish, so it fires once per activation.
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
        }

        private void OnTurnFinish()
        {
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinish);
            // When the player is dead the other scene is not shown, so save_id is not called on
            // this path.
            if (GameMaster.Dead)
            {
                return;
            }
            if (ShowOtherScene)
            {
                FindObjectOfType<OtherSceneShower>().ShowScene(SceneId, Prefix +
                                                                        "SwitchWall", save_id);
            }
        }

        private void AfterActivate()
        {
            onActivateEvent?.Invoke();
            // The wall sound plays only when individual walls are linked.
            if (_walls.Length != 0)
            {
                SoundManager.PlaySound(SoundType.GROUND_WALL_1);
            }
            UpdateWalls();
        }

        private void UpdateWalls()
        {
            foreach (SwitchableWall wall in _walls)
            {
                wall.SetActive(active);
            }

            _wallGroup?.SetActive(active);
        }

        public void GetHit(Damage.DamageDetails damage)
        {
            // Hits only toggle the switch while it is active, and do not check Available.
            if (active)
            {
                Activate();
            }
        }

        
    }
}
