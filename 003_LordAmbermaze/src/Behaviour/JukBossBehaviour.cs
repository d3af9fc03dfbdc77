/*
 * Runs a multi-phase boss on a grid battleground, one step per turn through MakeMove. Each turn it
 * picks by a fixed priority: pending minion or octopus spawns, then the numbered phase handlers,
 * then queued beam and teleport attacks, and last the next entry of a shuffled action list. Most
 * attacks take two turns: a Prepare call shows highlights or previews and sets busy, and the
 * strike lands on a later turn. Flags such as needBeam, needTeleport and needAroundAttack carry
 * that plan between turns. OnHit reacts to damage by adding a shield, advancing the phase counter
 * and queuing a beam or a teleport, and the teleport's landing removes the shield again. Init must
 * run before any turn, because it wires the collaborators, subscribes to hits and builds the
 * action tables.
 */
using AI.A_Star;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.UI;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Animations;
using LordAmbermaze.AI;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Effects;
using LordAmbermaze.Environment;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Implements IBehaviour for per-turn control and IHaveOnDeathEvent so that OnDeathEvent can
    /// clear highlights and leftover minion previews when the boss dies.
    /// </summary>
    public class JukBossBehaviour : MonoBehaviour, IBehaviour, IHaveOnDeathEvent
    {
        #region Prefabs

        [SerializeField] GameObject[] bosses2; // Пара бывших босссов в фазе 2
        [SerializeField] GameObject[] alterBosses2; // то же самое, но через тп

        /// <summary>
        /// Each preview prefab marks a cell one turn ahead of the real spawn, and the matching real
        /// prefab is instantiated on a later turn at the preview's position.
        /// </summary>
        public GameObject _minionPreviewPrefab;
        public GameObject _minionSpiderPrefab;
        public GameObject _octoPreviewPrefab;
        public GameObject _octoPrefab;
        public GameObject _cactusPreviewPrefab;
        public GameObject _cactusPrefab;

        #endregion

        #region Attackers

        [SerializeField] private MultiBeamAttacker multiBeamAttacker;
        [SerializeField] private JukElectricAttackerMulti electricAttack;
        [SerializeField] private JukElectricWaveAttacker electricWaveAttack;
        [SerializeField] private JukElectricDiagWaveAttacker electricDiagWaveAttack;
        [SerializeField] private JukSpikesAttack jukSpikesAttack;

        [SerializeField] private OctopusFireAttackerMulti fireAttack;

        /// <summary>
        /// Used for the strike on the surrounding cells, both on its own and as the launcher of a
        /// teleport, where TeleportRandom is passed as its completion callback.
        /// </summary>
        [SerializeField] private JuckAroundAttack octopusAttacker;

        #endregion

        [SerializeField] Shield _shield;

        /// <summary>
        /// World position of the latest octopus spawn; RecalcTeleportDirection skips any corner
        /// within 3 units of it.
        /// </summary>
        private Vector2 lastOctopusPos;
        private LavaTile[] _lavaTiles;
        private Collider2D[] _colliders;
        /// <summary>
        /// Cursor into actions; MakeMove advances it by one per turn and it is reset to 0 whenever
        /// the list is rebuilt.
        /// </summary>
        private int _nextPhase;
        /// <summary>
        /// Cursor into actions3, used only while phase is 3.
        /// </summary>
        private int _nextPhase3;
        protected ICharacterEngine _characterEngine;
        private IBattleGround _battleGround;
        private BattleManager _battleManager;
        private IBodyTiles _bodyTiles;
        /// <summary>
        /// Counts live octopuses only: CreateOctoMinion increments it and the death callback
        /// OnMinionDeath decrements it, so IsNoOctoAlive gates the octopus sequence on it.
        /// </summary>
        private int minionsAlive;
        /// <summary>
        /// Bumped by most attack steps; once it reaches 4 while the boss is not busy, MakeMove
        /// starts a teleport, and a finished teleport resets it to 0.
        /// </summary>
        private int movesSinseTeleport;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        protected IAnimManager _animManager;
        protected Transform _moveTransform;
        public GameObject _minionPrefab;
        private int _maxMoves;
        protected bool _active;
        private IEnumerable<Vector2> _activeCells;
        private IBlocker _blocker;
        protected AIManager _aIManager;
        protected IEnumerable<SlotType> _obstacleSlots;
        private MainCharacter _player;
        private ForceState forceState;
        private ResistanceManager _resistanceManager;
        private IHaveDamageEvent _damageEventHolder;
        private IHealth _health;
        /// <summary>
        /// True between a Prepare step and its strike; while set, the automatic teleport after four
        /// moves is held back.
        /// </summary>
        private bool busy;
        private bool needTeleport;
        private bool prepareTeleport;
        private bool needBeam;
        private bool prepareBeam;
        private bool needAroundAttack;
        private bool needTeleportPhase2;
        private bool needTeleportPhase3;
        private bool needTeleportAlterPhase2;
        /// <summary>
        /// Hits taken in the current stretch; from the second hit, phase 1 becomes 2 and phase 101
        /// becomes 102. Entering phase 4 or 5 resets it to 0.
        /// </summary>
        private int hitted;
        /// <summary>
        /// Flat list built by SelectRandomMove from the shuffled sequences plus their WaitStun
        /// pauses; MakeMove plays it one entry per turn.
        /// </summary>
        private System.Action[] actions;
        private System.Action[] actions3;
        /// <summary>
        /// Switched on once health falls to showLavaHp or below. It selects hardActionsSequences
        /// and the larger minion pattern, and a positioned minion wave switches it off again.
        /// </summary>
        private bool hardMode;
        /// <summary>
        /// Guards against adding OnHit twice, since both Init and OnEnable subscribe.
        /// </summary>
        private bool subscribed;
        [SerializeField] private GameObject _plumpPrefab;
        [SerializeField] private GameObject _plumpPlaceHolder;
        private JuckActionSequence[] actionsSequences;
        private JuckActionSequence[] hardActionsSequences;
        /// <summary>
        /// Phase 4 state: whether a spike strike is armed, turns left to wait, and waves done so
        /// far, capped by spikesWaves.
        /// </summary>
        private bool spikesPrepared;
        private int waitPhase4;
        private int spikesCreated;
        /// <summary>
        /// Set after PrepareChangeToAlterFirst so that the following turn performs
        /// ChangeToAlterFirst.
        /// </summary>
        private bool needSwitchToAlterFirst;
        private bool spidersPrepared;
        /// <summary>
        /// Phase 5 state: turns to wait and how many corner spider waves have been started;
        /// spidersCreated also serves as the index into minionsCreatePositions.
        /// </summary>
        private int waitPhase5;
        private int spidersCreated;
        private int spiderCreationPosId;
        private CornerPointCalculator cornerPointCalculator;

        /// <summary>
        /// Offset of the planned move or teleport. SetHighlight marks the body cells at this
        /// offset, and the tile checker is updated with it.
        /// </summary>
        public Vector2 MoveVector { get; private set; }
        /// <summary>
        /// Turns the boss may still act this round; SpendMove(true) drops it to 0 so MakeMove does
        /// nothing until RefreshMoveSteps refills it.
        /// </summary>
        public int MovesRemain { get; private set; }

        #region Getters / Setters

        #endregion

        /// <summary>
        /// Wires collaborators found around the move transform, initialises the attackers,
        /// subscribes to damage and builds both action tables; it must run before MakeMove, since
        /// every turn path reads at least one of these.
        /// </summary>
        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _moveTransform = moveTransform;
            // The player is looked up among the children of the move transform's parent, so it
            // must sit under the same parent as the boss.
            _player = moveTransform.parent.GetComponentInChildren<MainCharacter>();
            _aIManager = transform.GetComponentInParent<AIManager>();
            cornerPointCalculator = moveTransform.GetComponent<CornerPointCalculator>();
            _moveBehaviour = GetComponent<IMoveBehaviour>();
            _animManager = transform.GetComponentInChildren<IAnimManager>();
            _bodyTiles = moveTransform.GetComponentInChildren<IBodyTiles>();
            _characterEngine = characterEngine;

            _health = GetComponentInChildren<IHealth>();

            _tileChecker = tileChecker;
            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();
            _battleManager = moveTransform.GetComponentInParent<BattleManager>();
            _blocker = _battleManager.Blocker;
            _moveBehaviour.Init(moveTransform, tileChecker.GetObstacleSlots());

            _colliders = moveTransform.GetComponentsInChildren<Collider2D>();
            _resistanceManager = transform.GetComponentInChildren<ResistanceManager>();

            electricWaveAttack.Init(_battleManager, moveTransform);
            electricDiagWaveAttack.Init(_battleManager, moveTransform);
            multiBeamAttacker.Init(_battleManager, moveTransform);
            octopusAttacker.Init(_battleManager, moveTransform);
            jukSpikesAttack.Init(_battleManager, moveTransform);

            // Searches the children first and falls back to the move transform itself.
            _damageEventHolder = moveTransform.GetComponentInChildren<IHaveDamageEvent>()
                ?? moveTransform.GetComponent<IHaveDamageEvent>();

            if (!subscribed)
            {
                _damageEventHolder.OnHit += OnHit;
                subscribed = true;
            }

            // The refilled move count is kept as _maxMoves so that HaveMaxMoves can compare
            // against it later.
            RefreshMoveSteps();
            _maxMoves = MovesRemain;
            _obstacleSlots = tileChecker.GetObstacleSlots();

            // Each entry lists actions that run on consecutive turns, then how many WaitStun turns
            // follow them, then an optional condition that SelectRandomMove checks while building
            // the list. The octopus entry is only included when no octopus is alive.
            actionsSequences = new JuckActionSequence[]
            {
                new(
                    new System.Action[]
                    {
                        PrepareOctoCreation
                    },
                    5,
                    IsNoOctoAlive),
                new(
                    new System.Action[]
                    {
                        PrepareWaveVerticalElectricAttack,
                        WaveVerticalElectricAttack
                    },
                    2,
                    null),
                new(
                    new System.Action[]
                    {
                        PrepareWaveVerticalElectricAttack,
                        WaveVerticalElectricAttack
                    },
                    2,
                    null),
                new(
                    new System.Action[]
                    {
                        PrepareWaveHorizontalElectricAttack,
                        WaveHorizontalElectricAttack
                    },
                    2,
                    null),
                new(
                    new System.Action[]
                    {
                        PrepareWaveElectricDiagAttack,
                        WaveElectricDiagAttack
                    },
                    2,
                    null),
                new(
                    new System.Action[]
                    {
                        StartMinionsWave
                    },
                    3,
                    null),
                new(
                    new System.Action[]
                    {
                        PrepareSpikesAttack,
                        SpikesAttack
                    },
                    5,
                    null)
            };

            // Same kinds of sequence as the normal table, but the octopus and wave attacks are
            // followed by one pause turn instead of 5 or 2, and diagonal waves appear twice.
            hardActionsSequences = new JuckActionSequence[]
            {
                new(
                    new System.Action[]
                    {
                        PrepareOctoCreation
                    },
                    1,
                    IsNoOctoAlive),
                new(
                    new System.Action[]
                    {
                        PrepareWaveElectricDiagAttack,
                        WaveElectricDiagAttack
                    },
                    1,
                    null),
                new(
                    new System.Action[]
                    {
                        PrepareWaveElectricDiagAttack,
                        WaveElectricDiagAttack
                    },
                    1,
                    null),
                new(
                    new System.Action[]
                    {
                        PrepareWaveHorizontalElectricAttack,
                        WaveHorizontalElectricAttack
                    },
                    1,
                    null),
                new(
                    new System.Action[]
                    {
                        PrepareWaveVerticalElectricAttack,
                        WaveVerticalElectricAttack
                    },
                    1,
                    null),
                new(
                    new System.Action[]
                    {
                        StartMinionsWave
                    },
                    3,
                    null),
                new(
                    new System.Action[]
                    {
                        PrepareSpikesAttack,
                        SpikesAttack
                    },
                    5,
                    null)
            };

            // Has to come after both tables are filled, because SelectRandomMove reads whichever
            // one hardMode selects.
            SelectRandomMove();

            // Fixed phase 3 cycle: two steps toward the player, a charged beam that ends in a
            // stun, recovery, then a spike strike followed by four stunned turns before
            // recovering.
            actions3 = new System.Action[]
            {
                TryMoveToPlayer,
                TryMoveToPlayer,
                PrepareBeamAttack,
                BeamAttackStun,
                WaitStun,
                AwakeStun,
                PrepareSpikesAttack,
                SpikesAttack,
                WaitStun,
                WaitStun,
                WaitStun,
                WaitStun,
                AwakeStun,
            };
        }

        /// <summary>
        /// Runs one phase 3 turn from actions3, unless TryMoveToPlayer or MoveToPlayer found the
        /// player adjacent and queued the surrounding attack, which then takes this turn instead.
        /// </summary>
        public void HandlePhase3()
        {
            if (needAroundAttack)
            {
                AroundAttack();
                needAroundAttack = false;
                return;
            }

            // Once the cursor reaches the bound checked here, it goes back to the first entry.
            if (_nextPhase3 >= actions3.Length - 1)
                _nextPhase3 = 0;

            actions3[_nextPhase3]?.Invoke();
            _nextPhase3++;
        }

        /// <summary>
        /// Fires the global KillAll event, removes the boss's own and the electric attackers'
        /// highlights, and hides any minion previews still waiting to spawn.
        /// </summary>
        public void OnDeathEvent()
        {
            EventManager.TriggerEvent(EventList.KillAll);
            SetHighlight(false);
            electricAttack.SetHighlight(false);
            electricWaveAttack.SetHighlight(false);
            electricDiagWaveAttack.SetHighlight(false);

            foreach (var p in _minionPreviews)
                p.SetActive(false);
        }

        /// <summary>
        /// Plays one turn. Pending previews come first, then phases 5, 4 and 3, then the idle phase
        /// -20, a queued beam, phase switches, a queued beam preparation, teleport preparation and
        /// execution, a forced surrounding attack, and finally the next shuffled action. Each
        /// branch returns, so at most one of them acts per turn.
        /// </summary>
        public void MakeMove()
        {
            if (MovesRemain < 1)
                return;

            // Runs every turn. If minion previews exist it spawns them and reports true;
            // otherwise, while the wave counter is 0 or more, it retries placing previews at the
            // boss's current corner.
            var keepInvinc = MinionsWaveCreation();

            // A turn spent spawning octopuses or spiders does nothing else, and the stun animation
            // flag is left as it was.
            if (TryCreateOctopuses() || keepInvinc)
                return;

            // Clears any stun pose left by an attack callback such as OnFireAttack before the boss
            // acts.
            _animManager.SetParameter(AnimParam.stun, false);

            if (phase == 5)
            {
                HandlePhase5();
                return;
            }

            if (phase == 4)
            {
                HandlePhase4();
                return;
            }

            if (phase == 3)
            {
                HandlePhase3();
                return;
            }

            // Phase -20 is set after the phase 2 teleport out; the boss takes no action while the
            // phase stays at this value.
            if (phase == -20)
                return;

            if (needBeam)
            {
                BeamAttack();
                return;
            }

            // Phase 2 is reached by OnHit on the second hit; switching to -2 first stops this
            // branch from firing again next turn.
            if (phase == 2)
            {
                phase = -2;
                PrepareSecondPhase();
                return;
            }

            if (phase == 102)
            {
                phase = -102;
                PrepareAlterSecondPhase();
                return;
            }

            // Set by PrepareSecondPhase, so this runs on the turn after the phase 2 preparation.
            if (needTeleportPhase2)
            {
                ChangeToSecondPhase();
                return;
            }

            if (needTeleportAlterPhase2)
            {
                ChangeToSecondAlterPhase();
                return;
            }

            if (prepareBeam)
            {
                PrepareBeamAttack();
                return;
            }

            // A non-arrow hit or four counted moves while not busy start a teleport: cactus
            // previews appear, a corner is chosen and highlighted, and the surrounding attack is
            // armed for the next turn.
            if (prepareTeleport || (movesSinseTeleport >= 4 && !busy))
            {
                PrepareCactusCreation();
                RecalcTeleportDirection();
                SetHighlight(true);
                PrepareAroundAttack();
                needTeleport = true;
                prepareTeleport = false;
                return;
            }
            
            // The second teleport turn: the surrounding attack fires and TeleportRandom runs as
            // its callback, so the jump happens after the strike.
            if (needTeleport)
            {
                AroundAttackWithTeleport();
                SetHighlight(false);
                movesSinseTeleport = 0;
                needTeleport = false;
                return;
            }

            if (forceState == ForceState.PrepareAroundAttack)
            {
                AroundAttack();
                return;
            }

            // When the cursor reaches the bound, a fresh shuffled list is built, which also
            // re-checks conditions such as IsNoOctoAlive.
            if (_nextPhase >= actions.Length - 1)
            {
                SelectRandomMove();
                _nextPhase = 0;
            }

            actions[_nextPhase]?.Invoke();
            _nextPhase++;
        }

        #region phases

        /// <summary>
        /// Aims MoveVector from the current local position to local (-0.5, -0.5). From (5.5, 2.5),
        /// for example, it gives (-6, -3). It then highlights the target and uses up every move
        /// left this round.
        /// </summary>
        public void PrepareThirdPhase()
        {
            MoveVector = new Vector2(-0.5f, -0.5f) - (Vector2)transform.localPosition;
            SetHighlight(true);
            busy = true;
            SpendMove(true);
        }

        void RestoreShield()
        {
        }

        /// <summary>
        /// Ends the phase 3 preparation: the highlight goes, the boss teleports out, and MakeMove
        /// routes later turns to HandlePhase3.
        /// </summary>
        public void ChangeToThirdPhase()
        {
            RestoreShield();
            SetHighlight(false);
            TeleportOut();
            phase = 3;
            busy = false;
        }

        /// <summary>
        /// Charges the electric attack, clears beam and spike warnings, and activates and registers
        /// each object in bosses2 as a monster. needTeleportPhase2 makes the next turn run
        /// ChangeToSecondPhase.
        /// </summary>
        void PrepareSecondPhase()
        {
            MoveVector = new Vector2(-1000f, -1000f);
            multiBeamAttacker.Clear();
            PrepareElectricAttack();
            jukSpikesAttack.SetHighlight(false);
            needTeleportPhase2 = true;
            phase = -2;
            busy = true;
            SpendMove(true);

            foreach (var g in bosses2)
            {
                g.SetActive(true);
                var monster = g.GetComponent<Monster>();
                _battleManager.Register(monster);
            }
        }

        /// <summary>
        /// Same sequence as PrepareSecondPhase, but it activates alterBosses2 and leaves the spike
        /// highlight untouched.
        /// </summary>
        void PrepareAlterSecondPhase()
        {
            MoveVector = new Vector2(-1000f, -1000f);
            multiBeamAttacker.Clear();
            PrepareElectricAttack();
            needTeleportAlterPhase2 = true;
            phase = -102;
            busy = true;
            SpendMove(true);

            foreach (var g in alterBosses2)
            {
                g.SetActive(true);
                var monster = g.GetComponent<Monster>();
                _battleManager.Register(monster);
            }
        }

        /// <summary>
        /// Only marks the boss busy and ends its round; the switch itself is made by
        /// ChangeToIntermediatePhase.
        /// </summary>
        public void PrepareIntermidiatePhase()
        {
            busy = true;
            SpendMove(true);
        }

        public void ChangeToIntermediatePhase()
        {
            RestoreShield();
            SetHighlight(false);
            phase = 4;
            hitted = 0;
            busy = false;
        }

        public void ChangeToIntermediate2Phase()
        {
            RestoreShield();
            SetHighlight(false);
            phase = 5;
            hitted = 0;
            busy = false;
        }

        /// <summary>
        /// Cycles spikes: prepare on one turn, strike on the next, then wait three turns, for
        /// spikesWaves rounds. After the last strike and its waits, one turn prepares the far-cell
        /// move and the next performs ChangeToAlterFirst. With spikesWaves 4, that is four
        /// prepare-strike pairs, each followed by three waits.
        /// </summary>
        public void HandlePhase4()
        {
            if (spikesPrepared)
            {
                SpikesAttack();
                waitPhase4 = 3;
                spikesPrepared = false;
                spikesCreated++;
            }
            else
            {
                // A new wave is only prepared once the wait has run out and fewer than spikesWaves
                // waves have fired; otherwise the turn is a plain wait that counts the timer down
                // below zero.
                if (waitPhase4 <= 0 && spikesCreated < spikesWaves)
                {
                    PrepareSpikesAttack();
                    spikesPrepared = true;
                }
                else
                {
                    Wait();
                    waitPhase4--;
                }
            }

            if (spikesCreated > spikesWaves - 1 && waitPhase4 <= 0)
            {
                if (needSwitchToAlterFirst)
                    ChangeToAlterFirst();
                else
                {
                    PrepareChangeToAlterFirst();
                    needSwitchToAlterFirst = true;
                }
            }
        }

        /// <summary>
        /// Starts one spider wave at each of the four keys of minionsCreatePositions in their
        /// enumeration order. The next MakeMove turns those previews into spiders before this
        /// handler runs again, so waves alternate with spawning turns. After the fourth wave it
        /// moves on to the alternate first phase.
        /// </summary>
        public void HandlePhase5()
        {
            if (waitPhase5 <= 0 && spidersCreated < 4)
            {
                // spidersCreated stays below 4 here, so it is a valid index into the four-entry
                // dictionary.
                var x = minionsCreatePositions.ElementAt(spidersCreated);
                StartMinionsWave(x.Key);
                spidersCreated++;
            }
            else
            {
                Wait();
                waitPhase5--;
            }

            if (spidersCreated > 3 && waitPhase5 <= 0)
            {
                if (needSwitchToAlterFirst)
                    ChangeToAlterFirst();
                else
                {
                    PrepareChangeToAlterFirst();
                    needSwitchToAlterFirst = true;
                }
            }
        }

        /// <summary>
        /// Teleports out and sets phase 101, the alternate first phase, where the second hit leads
        /// to phase 102 instead of 2.
        /// </summary>
        void ChangeToAlterFirst()
        {
            RestoreShield();
            SetHighlight(false);
            TeleportOut();
            phase = 101;
            busy = false;
            needSwitchToAlterFirst = false;
        }

        /// <summary>
        /// Targets the far empty cell returned by cornerPointCalculator. If none is returned,
        /// nothing is highlighted and no moves are spent, but the caller still sets
        /// needSwitchToAlterFirst.
        /// </summary>
        void PrepareChangeToAlterFirst()
        {
            var pos = cornerPointCalculator.GetEmptyFarCell();
            if (pos.HasValue)
            {
                var move = pos.Value;
                // Uses world positions, unlike the local positions used elsewhere, so the offset
                // is from the boss's world position to the returned cell.
                MoveVector = move - (Vector2)transform.position;
                SetHighlight(true);
                busy = true;
                SpendMove(true);
            }
        }

        /// <summary>
        /// Fires the charged electric attack and passes TeleportOut as its callback, then parks the
        /// boss in the idle phase -20.
        /// </summary>
        void ChangeToSecondPhase()
        {
            needTeleportPhase2 = false;
            electricAttack.Attack(Vector2.zero, TeleportOut, AnimTypes.teleport_out);
            phase = -20;
            busy = false;
        }

        void ChangeToSecondAlterPhase()
        {
            needTeleportAlterPhase2 = false;
            electricAttack.Attack(Vector2.zero, TeleportOut, AnimTypes.teleport_out);
            phase = -20;
            busy = false;
        }

        #endregion

        /// <summary>
        /// Forces every cactus spawned by the previous teleport to die, then forgets them, so each
        /// teleport leaves at most the latest pair.
        /// </summary>
        void DestroyPrevCactuses()
        {
            createdCactuses.ForEach(cactus => cactus.ForceDeath());
            createdCactuses.Clear();
        }

        /// <summary>
        /// Hides cactus previews, kills the current cactuses, rebuilds the action list, plays
        /// lightning on the boss's cells, shows any activated phase 2 beetles, and jumps away,
        /// playing teleport_in when the jump completes.
        /// </summary>
        void TeleportOut()
        {
            foreach (var c in _cactusPreviews)
                c.SetActive(false);
            _cactusPreviews.Clear();

            DestroyPrevCactuses();
            SelectRandomMove();

            foreach (var pos in _bodyTiles.GetCheckCells(Vector2.zero))
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.lighting, pos);

            foreach (var g in bosses2)
            {
                if (g.gameObject.activeSelf)
                    g.GetComponent<SpikyBeetleBehaviour>().Show();
            }

            foreach (var g in alterBosses2)
            {
                if (g.gameObject.activeSelf)
                    g.GetComponent<SpikyBeetleBehaviour>().Show();
            }

            _characterEngine.Jump(() => { _animManager.Play(AnimTypes.teleport_in); _animManager.SetParameter(AnimParam.move, false); });
        }

        /// <summary>
        /// Returns the diagonal aimed toward the arena centre from the boss's quadrant, plus the
        /// horizontal direction the wave travels. At local (3, 2) it gives (-1, -1) and left; at
        /// (-3, -2) it gives (1, 1) and right. A zero coordinate counts as the negative side.
        /// </summary>
        Vector2[] GetDiagData()
        {
            var direction = Vector2.zero;
            var waveMoveDirection = Vector2.zero;
            if (_moveTransform.localPosition.x > 0)
            {
                if (_moveTransform.localPosition.y > 0)
                {
                    direction = Vector2.left + Vector2.down;
                }
                else
                {
                    direction = Vector2.left + Vector2.up;
                }

                waveMoveDirection = Vector2.left;
            }
            else
            {
                if (_moveTransform.localPosition.y > 0)
                {
                    direction = Vector2.right + Vector2.down;
                }
                else
                {
                    direction = Vector2.right + Vector2.up;
                }

                waveMoveDirection = Vector2.right;
            }

            return new[] { direction, waveMoveDirection };
        }

        public void PrepareWaveElectricDiagAttack()
        {
            var data = GetDiagData();
            PrepareWaveElectricDiagAttack(data[0]);
        }

        /// <summary>
        /// Recomputes the diagonal from the current position, which matches the preparation as long
        /// as the boss has not moved in between.
        /// </summary>
        public void WaveElectricDiagAttack()
        {
            movesSinseTeleport++;
            var data = GetDiagData();
            WaveElectricDiagAttack(data[0], data[1]);
        }

        public void PrepareWaveHorizontalElectricAttack()
        {
            // Above the centre line the wave goes down, otherwise up; the vertical variant below
            // picks left or right from x the same way.
            var waves = _moveTransform.localPosition.y > 0 ? Vector2.down : Vector2.up;
            PrepareWaveElectricAttack(waves);
        }

        public void WaveHorizontalElectricAttack()
        {
            movesSinseTeleport++;
            var waves = _moveTransform.localPosition.y > 0 ? Vector2.down : Vector2.up;
            WaveElectricAttack(waves);
        }

        public void PrepareWaveVerticalElectricAttack()
        {
            var waves = _moveTransform.localPosition.x > 0 ? Vector2.left : Vector2.right;
            PrepareWaveElectricAttack(waves);
        }

        public void WaveVerticalElectricAttack()
        {
            movesSinseTeleport++;
            var waves = _moveTransform.localPosition.x > 0 ? Vector2.left : Vector2.right;
            WaveElectricAttack(waves);
        }

        public bool IsNoOctoAlive()
        {
            return minionsAlive == 0;
        }

        /// <summary>
        /// Shuffles the sequences for the current mode and flattens every sequence whose condition
        /// is absent or true into a single list, appending delayAfter WaitStun entries after each
        /// one. In normal mode, for example, the octopus entry adds PrepareOctoCreation followed by
        /// five waits, but only while no octopus is alive.
        /// </summary>
        public void SelectRandomMove()
        {
            var actionsList = new List<System.Action>();
            var actionsSequencesList = hardMode ? hardActionsSequences.ToList() : actionsSequences.ToList();
            Utils.Shuffle<JuckActionSequence>(actionsSequencesList);
            foreach (var seq in actionsSequencesList)
            {
                if (seq.condition == null || seq.condition())
                {
                    foreach (var a in seq.actionSequence)
                        actionsList.Add(a);

                    for (int j = 0; j < seq.delayAfter; j++)
                        actionsList.Add(WaitStun);
                }
            }

            actions = actionsList.ToArray();
        }

        #region chatacter common

        /// <summary>
        /// Resubscribes after a disable, but only once Init has found the damage source.
        /// </summary>
        void OnEnable()
        {
            if (_damageEventHolder == null)
                return;

            if (!subscribed)
            {
                _damageEventHolder.OnHit += OnHit;
                subscribed = true;
            }
        }

        /// <summary>
        /// Clears the flag before unsubscribing so that OnEnable can subscribe again, and drops
        /// this boss's cell highlight.
        /// </summary>
        void OnDisable()
        {
            if (_damageEventHolder != null)
            {
                subscribed = false;
                _damageEventHolder.OnHit -= OnHit;
            }

            SetHighlight(false);
        }

        void ActivateShield()
        {
            _resistanceManager.Add(shield);
        }

        void DeactivateShield()
        {
            _resistanceManager.Remove(shield);
        }

        /// <summary>
        /// Adds the shield on every hit; only TeleportRandom's landing removes it. The hit also
        /// cancels electric highlights and restarts a fresh action list, unless the boss is in
        /// phase 3.
        /// </summary>
        void OnHit(DamageDetails damageDetails)
        {
            ActivateShield();
            hitted++;
            if (hitted > 1)
            {
                if (phase == 1) phase = 2;
                if (phase == 101) phase = 102;
            }

            if (phase == 3) return;

            electricAttack.SetHighlight(false);
            electricWaveAttack.SetHighlight(false);
            electricDiagWaveAttack.SetHighlight(false);
            SelectRandomMove();
            _nextPhase = 0;

            // An arrow queues a beam for the next turn unless a beam is already charged; any other
            // damage queues a teleport unless one is already pending.
            if (damageDetails.DamageType == DamageType.Arrow && !needBeam)
            {
                prepareBeam = true;
            }
            else
            {
                if(!needTeleport)
                    prepareTeleport = true;
            }

            // Once health is at or below showLavaHp (6), hard mode stays on until a positioned
            // minion wave turns it off.
            if (_health.CurrentHealth <= showLavaHp && !hardMode)
                hardMode = true;
        }

        public void NeedChangePhaseTo3()
        {
            phase = -3;
        }

        /// <summary>
        /// Removes a square of cells around pos from dropPositions: 3 by 3 from pos minus 1 to pos
        /// plus 1, or 4 by 4 up to pos plus 2 when big is true. For example, (0, 0) with big covers
        /// x and y from -1 to 2.
        /// </summary>
        void removeCellsAround(Vector2Int pos, bool big)
        {
            var i = 1;
            var j = big ? 2 : 1;
            for (int x = pos.x - i; x <= pos.x + j; x++)
            {
                for (int y = pos.y - i; y <= pos.y + j; y++)
                    dropPositions.Remove(new Vector2Int(x, y));
            }
        }

        /// <summary>
        /// Clears the forced state and fires the surrounding attack; TeleportRandom runs when that
        /// attack completes.
        /// </summary>
        void AroundAttackWithTeleport()
        {
            forceState = ForceState.None;
            octopusAttacker.Attack(Vector2.zero, TeleportRandom);
            busy = false;
        }

        void AroundAttack()
        {
            forceState = ForceState.None;
            octopusAttacker.Attack(Vector2.zero);
            busy = false;
        }

        void PrepareAroundAttack()
        {
            busy = true;
            octopusAttacker.PrepareAttack();
        }

        /// <summary>
        /// Returns true if the battle-relative target, or that target shifted by (1, 1), (1, 0) or
        /// (0, -1), falls outside x from -7 to 7 or y from -4 to 3.
        /// </summary>
        bool CheckVectorOut()
        {
            var nextPos = (Vector2)(_moveTransform.position - _battleGround.BattleTransform.position) + MoveVector;
            foreach (var dir in new[] { Vector2.zero, Vector2.one, Vector2.right, Vector2.down })
            {
                var pos = nextPos + dir;
                if (pos.x > maxX || pos.y > maxY || pos.x < minX || pos.y < minY)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// If a one-cell step would already put a body cell on the player, the boss arms the
        /// surrounding attack for the next phase 3 turn instead of moving.
        /// </summary>
        void TryMoveToPlayer()
        {
            if (WillStepOnPlayer())
            {
                needAroundAttack = true;
                PrepareAroundAttack();
                return;
            }

            MoveToPlayer();
        }

        /// <summary>
        /// Steps along the AI path and, once the step finishes, checks again for adjacency so the
        /// surrounding attack can follow on the next turn.
        /// </summary>
        void MoveToPlayer()
        {
            RecalcMoveDirection();
            _animManager.Play(AnimTypes.move);
            _characterEngine.Move(() =>
            {
                _animManager.SetParameter(AnimParam.move, false);

                if (WillStepOnPlayer())
                {
                    needAroundAttack = true;
                    PrepareAroundAttack();
                }
            });
        }

        /// <summary>
        /// The player's pending move is used when one is set; Vector2.zero is read as no pending
        /// move, so the current position is used instead.
        /// </summary>
        public Vector2 PlayerPos => _battleGround.PlayerNextPos != Vector2.zero ? _battleGround.PlayerNextPos : _player.CurrentPos;

        private void RecalcDirection()
        {

            MoveVector = GetClosestJumpDirection();

            _tileChecker.UpdateChecker(MoveVector);
        }

        /// <summary>
        /// Tries the eight knight-like offsets and keeps the one whose body cells come closest to
        /// the player. A candidate is dropped entirely if any of its cells leaves the bounds, and
        /// it only wins with a cell strictly closer than the best so far. It stops early on an
        /// exact hit and returns zero when every candidate is out of bounds.
        /// </summary>
        Vector2 GetClosestJumpDirection()
        {
            var playerPos = PlayerPos;
            var closestDist = float.MaxValue;
            var closestDir = Vector2.zero;
            foreach (var dir in _directions)
            {
                var newPos = _bodyTiles.GetCheckCells(dir, transform.position);

                var tmpDir = closestDir;
                var tmpDist = closestDist;
                var outBounds = false;
                foreach (var pos in newPos)
                {
                    var battlePos = pos - (Vector2)_battleGround.BattleTransform.position;
                    if (battlePos.x > maxX || battlePos.y > maxY || battlePos.x < minX || battlePos.y < minY)
                    {
                        outBounds = true;
                        break;
                    }

                    var d = (playerPos - pos).magnitude;
                    if (d < tmpDist)
                    {
                        tmpDir = dir;
                        tmpDist = d;
                    }
                }

                if (!outBounds)
                {
                    closestDir = tmpDir;
                    closestDist = tmpDist;
                }

                if (closestDist == 0)
                    break;
            }

            return closestDir;
        }

        #endregion
         
        /// <summary>
        /// Stuns the boss for this turn: the engine waits and the stun animation flag is raised.
        /// </summary>
        public void OnExplosion()
        {
            _characterEngine.Wait();
            _animManager.SetParameter(AnimParam.stun, true);
        }

        void WaitStun()
        {
            _animManager.SetParameter(AnimParam.stun, true);
            _characterEngine.Wait();
        }

        /// <summary>
        /// The recovery turn of a stun sequence; it also clears busy, so an automatic teleport can
        /// start again.
        /// </summary>
        void AwakeStun()
        {
            _animManager.SetParameter(AnimParam.stun, false);
            _characterEngine.Wait();
            busy = false;
        }

        /// <summary>
        /// True when a unit step left, right, up or down would put one of the body cells exactly on
        /// the player's position.
        /// </summary>
        bool WillStepOnPlayer()
        {
            var playerPos = PlayerPos;
            var closestDist = float.MaxValue;
            foreach (var dir in new[] { Vector2.left, Vector2.right, Vector2.up, Vector2.down })
            {
                var newPos = _bodyTiles.GetCheckCells(dir, transform.position);

                foreach (var pos in newPos)
                {
                    var d = (playerPos - pos).magnitude;
                    if (d < closestDist)
                        closestDist = d;
                }

                if (closestDist == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Highlights are keyed by this component's instance ID, so turning them off removes only
        /// this boss's red cells.
        /// </summary>
        void SetHighlight(bool active)
        {
            if (active)
                SingletonOne<CellHighlightManager>.Instance.PermanentBlinkCells(GetInstanceID(), _bodyTiles.GetMoveCells(MoveVector), CellHighlightType.Red);
            else
                SingletonOne<CellHighlightManager>.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        /// <summary>
        /// Hides the highlight, then jumps; on landing it applies the Pit effect to a player
        /// standing under the boss and damages everything on its cells.
        /// </summary>
        void MoveJump()
        {
            SetHighlight(false);
            _animManager.Play(AnimTypes.jump);
            _characterEngine.Jump(() =>
            {
                CheckEnemyColliders();
                JumpAttack();
            }, delay: 0.5f);

            busy = false;
        }

        /// <summary>
        /// Runs after the surrounding attack: it turns the cactus previews into cactuses, rebuilds
        /// the action list from the start, and jumps. On landing it removes the shield, applies the
        /// Pit check and ends the move animation.
        /// </summary>
        void TeleportRandom()
        {
            TryCreateCactuses();
            SelectRandomMove();
            _nextPhase = 0;
            _characterEngine.Jump(() => { DeactivateShield(); CheckEnemyColliders(); _animManager.SetParameter(AnimParam.move, false); });
        }

        /// <summary>
        /// Asks the AI for a path direction from the boss position plus each of the same four
        /// offsets that CheckVectorOut tests, and takes the first result that stays in bounds. If
        /// all four fail, MoveVector keeps the last result and the tile checker is not updated.
        /// </summary>
        private void RecalcMoveDirection()
        {
            foreach (var dir in new[] { Vector2.zero, Vector2.one, Vector2.right, Vector2.down })
            {

                MoveVector = _aIManager.GetMoveDirectionToPlayer((Vector2)_moveTransform.position + dir, _obstacleSlots);

                if (!CheckVectorOut())
                {
                    _tileChecker.UpdateChecker(MoveVector);
                    break;
                }
            }
        }

        /// <summary>
        /// Picks a random corner from teleportPositions, skipping the one the boss stands on
        /// (closer than 1 unit) and any within 3 units of the last octopus. If every corner is
        /// skipped, MoveVector is left unchanged.
        /// </summary>
        void RecalcTeleportDirection()
        {
            var tps = teleportPositions.ToList();
            Utils.Shuffle<Vector2>(tps);
            foreach (var tp in tps)
            {
                var pos = (Vector2)_battleManager.transform.position + tp;

                if (Vector2.Distance(pos, _moveTransform.position) < 1 || Vector2.Distance(pos, lastOctopusPos) < 3)
                    continue;

                MoveVector = pos - (Vector2)_moveTransform.position;
                _tileChecker.UpdateChecker(MoveVector);
                break;
            }
        }

        void JumpAttack()
        {
            var colls = GetAttackedColliders(Vector2.zero);
            DoDamage(colls);
        }

        /// <summary>
        /// A player standing on one of the boss's cells within 0.1 units gets the effect named
        /// "Pit" forced on them.
        /// </summary>
        void CheckEnemyColliders()
        {
            var controlledPositions = _bodyTiles.GetCheckCells(Vector2.zero, transform.position);

            foreach (var pos in controlledPositions)
            {
                if ((PlayerPos - pos).magnitude < .1f)
                    _player.GetComponentInChildren<ICellEffector>().ForceEffect("Pit");
            }
        }

        /// <summary>
        /// Collects every battle collider on the cells the body would cover after moveVector. The
        /// boss's own colliders are disabled only for the lookup and re-enabled before returning,
        /// and the HashSet keeps a collider spread over several cells from being hit twice.
        /// </summary>
        protected IEnumerable<IBattleCollider> GetAttackedColliders(Vector2 moveVector)
        {
            foreach (var collider in _colliders)
                collider.enabled = false;

            var attCoords = new HashSet<IBattleCollider>();

            foreach (var pos in _bodyTiles.GetCheckCells(moveVector, transform.position))
            {
                var components = _battleManager.BattleGround.CheckComponents<IBattleCollider>(pos);
                foreach (var component in components)
                    attCoords.Add(component);
            }

            foreach (var collider in _colliders)
                collider.enabled = true;

            return attCoords;
        }

        protected virtual DamageDetails GetDamageDetails()
        {
            return _damageDetails;
        }

        /// <summary>
        /// Null entries are skipped; each collider gets the details from GetDamageDetails, which
        /// subclasses may override.
        /// </summary>
        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (var c in attackedColliders)
            {
                c?.Hit(GetDamageDetails());
            }
        }

        /// <summary>
        /// One shared instance used for every hit, unless GetDamageDetails is overridden.
        /// </summary>
        private protected DamageDetails _damageDetails = new DamageDetails(99f, Group.Enemy, DamageType.BossDamage, null);

        #region my behaviour

        /// <summary>
        /// Battle-relative bounds used by CheckVectorOut and GetClosestJumpDirection; a position
        /// equal to a bound still counts as inside.
        /// </summary>
        private int minX = -7;
        private int minY = -4;
        private int maxX = 7;
        private int maxY = 3;

        List<GameObject> _minionPreviews = new List<GameObject>();
        List<GameObject> _octoMinionPreviews = new List<GameObject>();
        List<GameObject> _cactusPreviews = new List<GameObject>();

        /// <summary>
        /// Last cactus preview position; getRandomInitPos rejects a new position closer than 1 unit
        /// to it, so consecutive teleports move the cactuses.
        /// </summary>
        private Vector2 prevCactusPos = new Vector2(-2.5f, -0.5f);

        int showLavaHp = 6;

        /// <summary>
        /// A single instance is added on hit and removed after teleport, so the resistance manager
        /// always gets the same object for Add and Remove.
        /// </summary>
        private InvincibleResistance shield = new InvincibleResistance();

        /// <summary>
        /// Cactuses created by the latest teleport, which are killed by the next teleport or by
        /// TeleportOut.
        /// </summary>
        List<ExplosiveCactusBehaviour> createdCactuses = new List<ExplosiveCactusBehaviour>();

        /// <summary>
        /// Charges the beam; needBeam makes MakeMove fire it on the next turn.
        /// </summary>
        void PrepareBeamAttack()
        {
            needBeam = true;
            prepareBeam = false;
            SoundManager.PlaySound(SoundType.BossVolts);
            multiBeamAttacker.PrepareAttack();
            busy = true;
        }

        public void RemoveEffects()
        {
            multiBeamAttacker.Clear();
        }

        /// <summary>
        /// Phase 3 variant of the beam, which passes WaitStun as its callback so that the boss
        /// shows its stun pose once the beam finishes.
        /// </summary>
        void BeamAttackStun()
        {
            needBeam = false;
            multiBeamAttacker.Attack(Vector2.zero, WaitStun);
            busy = false;
        }

        void BeamAttack()
        {
            needBeam = false;
            multiBeamAttacker.Attack(Vector2.zero);
            busy = false;
        }

        void PrepareElectricAttack()
        {
            SoundManager.PlaySound(SoundType.BossVolts);
            electricAttack.PrepareAttack();
            busy = true;
        }

        void WaveElectricAttack(Vector2 direction)
        {
            electricWaveAttack.Attack(direction, OnFireAttack);
            busy = false;
        }

        void PrepareWaveElectricAttack(Vector2 direction)
        {
            SoundManager.PlaySound(SoundType.BossVolts);
            electricWaveAttack.PrepareAttack(direction);
            busy = true;
        }

        void PrepareSpikesAttack()
        {
            SoundManager.PlaySound(SoundType.BossVolts);
            jukSpikesAttack.PrepareAttack(Vector2.zero);
            busy = true;
        }

        void SpikesAttack()
        {
            jukSpikesAttack.Attack(Vector2.zero, OnFireAttack);
            busy = false;
        }

        void WaveElectricDiagAttack(Vector2 direction, Vector2 waveMoveDirection)
        {
            electricDiagWaveAttack.Attack(direction, waveMoveDirection, OnFireAttack);
            busy = false;
        }

        void PrepareWaveElectricDiagAttack(Vector2 direction)
        {
            SoundManager.PlaySound(SoundType.BossVolts);
            electricDiagWaveAttack.PrepareAttack(direction);
            busy = true;
        }

        /// <summary>
        /// Callback given to wave and spike attacks; it leaves the boss in the stun pose until
        /// MakeMove clears the flag on a later turn.
        /// </summary>
        void OnFireAttack()
        {
            _animManager.SetParameter(AnimParam.stun, true);
        }

        public bool Wait()
        {
            _characterEngine.Wait();
            return true;
        }

        protected void Attack(System.Action onAttack = null)
        {
            _characterEngine.PrepareAttack();
        }

        protected void Move()
        {
            _animManager.Play(AnimTypes.move);
            _characterEngine.Move(() =>
            {
                _animManager.SetParameter(AnimParam.move, false);
            });
        }

        protected void MetObstacle()
        {
            _characterEngine.MetObstacle();
        }

        protected virtual void Connect()
        {
            _characterEngine.TryConnect();
        }

        public virtual void OnMoveDone()
        {
            _moveBehaviour.OnMoveDone();
        }

        protected bool HaveMaxMoves()
        {
            return MovesRemain == _maxMoves;
        }

        /// <summary>
        /// Spends one move, or all remaining ones. For example, with 2 left, SpendMove() leaves 1
        /// and SpendMove(true) leaves 0.
        /// </summary>
        public void SpendMove(bool all = false)
        {
            var spendedMoves = all ? MovesRemain : 1;
            MovesRemain -= spendedMoves;
        }

        public void RefreshMoveSteps()
        {
            MovesRemain = _moveBehaviour.GetMaxMoves();
        }

        public virtual void OnChangeState(bool active)
        {
            _active = active;
            _moveBehaviour.OnChangeState(active);
        }

        private void StartMinionsWave()
        {
            movesSinseTeleport++;
            minionsWaveCount = 0;
            MinionsWaveCreation();
        }

        /// <summary>
        /// Resets the wave counter to 0 so that MinionsWaveCreation will place previews, at
        /// creationPos when one is given and otherwise at the boss's current corner.
        /// </summary>
        private void StartMinionsWave(Vector2Int? creationPos = null)
        {
            movesSinseTeleport++;
            minionsWaveCount = 0;
            MinionsWaveCreation(creationPos);
        }

        /// <summary>
        /// Has two roles. With previews pending, it plays the jump and, when the jump ends, spawns
        /// a spider at each preview cell that is empty, has no collider and is not the player's
        /// next cell, then reports true. With none pending and the counter at 0 or more, it places
        /// a new pattern if the position is a known corner.
        /// </summary>
        private bool MinionsWaveCreation(Vector2Int? creationPos = null)
        {
            if (_minionPreviews.Count > 0)
            {
                _animManager.Play(AnimTypes.jump, () =>
                {
                    foreach (var p in _minionPreviews)
                    {
                        var worldPos = (Vector2)p.transform.position;
                        p.SetActive(false);
                        var tile = _battleGround.GetTileData(worldPos);
                        var component = _battleGround.CheckComponent<IBattleCollider>(worldPos);
                        var playerMove = _battleGround.PlayerNextPos;

                        if (tile.slotType == SlotType.Empty && component == null && Vector2.Distance(worldPos, playerMove) > .1f)
                            CreateMinion(p.transform.position);
                    }
                    _minionPreviews.Clear();
                });
                return true;
            }

            // A negative counter means no wave was requested, so nothing is placed.
            if (minionsWaveCount < 0)
                return false;

            var pos = ((Vector2)_moveTransform.localPosition).ToInt2();
            if (creationPos.HasValue)
            {
                // A given creation position turns hard mode off, so the two-cell pattern at index
                // 0 is used.
                hardMode = false;
                pos = creationPos.Value;
            }

            if (minionsCreatePositions.TryGetValue(pos, out var creationCor))
            {
                // Hard mode uses the three-cell pattern at index 1, normal mode the two-cell
                // pattern at index 0.
                minionsWaveCount = hardMode ? 1 : 0;
                var cors = creationCor[minionsWaveCount];

                _animManager.Play(AnimTypes.prepare);
                _animManager.SetParameter(AnimParam.stun, false);

                foreach (var c in cors)
                {
                    var spawned = Instantiate(_minionPreviewPrefab, (Vector2)c + (Vector2)_battleGround.BattleTransform.position, Quaternion.identity, _battleGround.BattleTransform);
                    _minionPreviews.Add(spawned);
                }

                // After the increment the counter is 1 or 2, so it always ends at -1 and the next
                // wave needs StartMinionsWave again. At a non-corner position the counter stays 0,
                // and every turn retries until the boss is at a corner.
                minionsWaveCount++;

                if (creationCor.Length <= minionsWaveCount || minionsWaveCount > 0)
                    minionsWaveCount = -1;
            }

            return false;
        }

        /// <summary>
        /// Spawns an octopus at each pending preview once the jump animation ends, without checking
        /// the cells, and reports true so that MakeMove ends the turn.
        /// </summary>
        private bool TryCreateOctopuses()
        {
            if (_octoMinionPreviews.Count > 0)
            {
                _animManager.Play(AnimTypes.jump, () =>
                {
                    foreach (var p in _octoMinionPreviews)
                    {
                        p.SetActive(false);
                        CreateOctoMinion(p.transform.position);
                    }
                    _octoMinionPreviews.Clear();
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cactuses are only created on cells that are empty, free of colliders and not the
        /// player's next cell; the previews are cleared either way.
        /// </summary>
        private void TryCreateCactuses()
        {
            DestroyPrevCactuses();

            foreach (var p in _cactusPreviews)
            {
                p.SetActive(false);
                var worldPos = (Vector2)p.transform.position;
                var tile = _battleGround.GetTileData(worldPos);
                var component = _battleGround.CheckComponent<IBattleCollider>(worldPos);
                var playerMove = _battleGround.PlayerNextPos;

                if (tile.slotType == SlotType.Empty && component == null && Vector2.Distance(worldPos, playerMove) > .1f)
                    CreateCactus(p.transform.position);
            }

            _cactusPreviews.Clear();
        }

        /// <summary>
        /// Picks a random cell with x from -3.5 to -0.5 and y from 0.5 to 2.5, since the integer
        /// Random.Range excludes its upper bound. It retries while the cell lies within 1 unit of
        /// the previous one, and with a spacing of 1 only that exact cell is rejected.
        /// </summary>
        private Vector2 getRandomInitPos()
        {
            var initPos = new Vector2(-3.5f, 0.5f);
            var dx = Random.Range(0, 4);
            var dy = Random.Range(0, 3);
            var pos = new Vector2(dx, dy) + initPos;

            if (Vector2.Distance(pos, prevCactusPos) < 1)
                return getRandomInitPos();
            else
                return pos;
        }

        private void PrepareCactusCreation()
        {
            _animManager.SetParameter(AnimParam.stun, false);
            SoundManager.PlaySound(SoundType.BossVolts);
            _animManager.Play(AnimTypes.prepare);
            movesSinseTeleport++;
            var pos = getRandomInitPos();
            prevCactusPos = pos;

            // The second cactus mirrors the first through the arena origin, so (-1.5, 1.5) pairs
            // with (1.5, -1.5).
            var poses = new[] { pos, -pos };

            foreach (var p in poses)
            {
                var spawned = Instantiate(_cactusPreviewPrefab, (Vector2)p + (Vector2)_battleGround.BattleTransform.position, Quaternion.identity, _battleGround.BattleTransform);
                _cactusPreviews.Add(spawned);
            }
        }

        private void PrepareOctoCreation()
        {
            SoundManager.PlaySound(SoundType.BossVolts);
            _animManager.Play(AnimTypes.prepare);
            movesSinseTeleport++;
            // Previews appear only when the boss stands on a corner key; anywhere else the sound
            // and animation play but nothing spawns.
            if (octoCreatePositions.TryGetValue(((Vector2)_moveTransform.localPosition).ToInt2(), out var creationCor))
            {
                foreach (var c in creationCor)
                {
                    var spawned = Instantiate(_octoPreviewPrefab, (Vector2)c + (Vector2)_battleGround.BattleTransform.position, Quaternion.identity, _battleGround.BattleTransform);
                    _octoMinionPreviews.Add(spawned);
                }
            }
        }

        public void CreateCactus(Vector2 pos)
        {
            var battleTransform = _battleManager.BattleGround.BattleTransform;
            Singleton<EffectsManager>.Instance.CreateEffect(
               EffectType.magic_apear,
               pos
           );
            var spawned = Instantiate(_cactusPrefab, pos, Quaternion.identity, battleTransform);
            var monster = spawned.GetComponent<IMonster>();
            _battleManager.Register(monster);
            createdCactuses.Add(spawned.GetComponent<ExplosiveCactusBehaviour>());
        }

        public void CreateMinion(Vector2 pos)
        {
            var battleTransform = _battleManager.BattleGround.BattleTransform;
            Singleton<EffectsManager>.Instance.CreateEffect(
               EffectType.magic_apear,
               pos
           );
            var spawned = Instantiate(_minionSpiderPrefab, pos, Quaternion.identity, battleTransform);
            var monster = spawned.GetComponent<IMonster>();
            _battleManager.Register(monster);
        }

        public void CreateOctoMinion(Vector2 pos)
        {
            Singleton<EffectsManager>.Instance.CreateEffect(
               EffectType.magic_apear,
               pos
            );
            // The spawn position is recorded for teleport selection, and the death callback keeps
            // minionsAlive in step with the live octopuses.
            var spawned = Instantiate(_octoPrefab, pos, Quaternion.identity, _battleGround.BattleTransform);
            var monster = spawned.GetComponent<Monster>();
            lastOctopusPos = pos;
            var deathEvent = spawned.GetComponent<DeathEvent>();
            deathEvent.SetCallback(OnMinionDeath);
            _battleManager.Register(monster);
            minionsAlive++;
        }

        void OnMinionDeath()
        {
            minionsAlive--;
        }

        private List<System.Action> actionsList = new List<System.Action>();

        /// <summary>
        /// -1 means no wave was requested; StartMinionsWave sets it to 0.
        /// </summary>
        private int minionsWaveCount = -1;

        /// <summary>
        /// Values seen in this code: 1 start, 2 and -2 second phase, 101 alternate first, 102 and
        /// -102 alternate second, -20 idle after teleport out, 3 chase phase, -3 set by
        /// NeedChangePhaseTo3, 4 spikes, 5 spiders.
        /// </summary>
        private int phase = 1;

        #region attack patterns

        /// <summary>
        /// Knight-like jump offsets that GetClosestJumpDirection checks in this order; ties keep
        /// the earlier entry.
        /// </summary>
        private Vector2[] _directions = new Vector2[]
        {
            new Vector2(-2f, 1f),
            new Vector2(-1f,  2f),
            new Vector2( 1f,  2f),
            new Vector2( 2f,  1f),
            new Vector2(-2f, -1f),
            new Vector2(-1f, -2f),
            new Vector2( 1f, -2f),
            new Vector2( 2f, -1f)
        };

        /// <summary>
        /// The same corners that key minionsCreatePositions and octoCreatePositions, so a teleport
        /// lands the boss where spawn patterns can be found.
        /// </summary>
        private Vector2[] teleportPositions = new Vector2[]
        {
            new Vector2(5.5f, 2.5f),
            new Vector2(-6.5f, 2.5f),
            new Vector2(-6.5f, -2.5f),
            new Vector2(5.5f, -2.5f)
        };

        /// <summary>
        /// For each corner, two spider patterns close to that corner: index 0 with two cells for
        /// normal mode, and index 1 with three cells for hard mode.
        /// </summary>
        Dictionary<Vector2Int, Vector2[][]> minionsCreatePositions = new Dictionary<Vector2Int, Vector2[][]>()
        {
           {
                new Vector2(-6.5f, -2.5f).ToInt2(),
                new []
                {
                   new[] { new Vector2(-5.5f, -1.5f), new Vector2(-4.5f, -2.5f) },
                   new[] { new Vector2(-4.5f, -1.5f), new Vector2(-5.5f, -1.5f), new Vector2(-4.5f, -2.5f) },
                }
           },
           {
                new Vector2(-6.5f, 2.5f).ToInt2(),
                new []
                {
                    new[] { new Vector2(-5.5f, 0.5f), new Vector2(-4.5f, 1.5f) },
                    new[] { new Vector2(-4.5f, 0.5f), new Vector2(-5.5f, 0.5f), new Vector2(-4.5f, 1.5f) },
                }
           },
           {
                new Vector2(5.5f, -2.5f).ToInt2(),
                new []
                {
                    new[] { new Vector2(5.5f, -1.5f), new Vector2(4.5f, -2.5f) },
                    new[] { new Vector2(4.5f, -1.5f), new Vector2(5.5f, -1.5f), new Vector2(4.5f, -2.5f) },
                }
           },
           {
                new Vector2(5.5f, 2.5f).ToInt2(),
                new []
                {
                    new[] { new Vector2(5.5f, 0.5f), new Vector2(4.5f, 1.5f) },
                    new[] { new Vector2(4.5f, 0.5f), new Vector2(5.5f, 0.5f), new Vector2(4.5f, 1.5f) },
                }
           },
        };

        /// <summary>
        /// For each corner, one octopus cell on the opposite side of the arena.
        /// </summary>
        Dictionary<Vector2Int, Vector2[]> octoCreatePositions = new Dictionary<Vector2Int, Vector2[]>()
        {
           {
                new Vector2(-6.5f, -2.5f).ToInt2(),
                new []
                {
                   new Vector2(6.5f, 2.5f)
                }
           },
           {
                new Vector2(-6.5f, 2.5f).ToInt2(),
                new []
                {
                    new Vector2(6.5f, -3.5f)
                }
           },
           {
                new Vector2(5.5f, -2.5f).ToInt2(),
                new []
                {
                    new Vector2(-6.5f, 2.5f)
                }
           },
           {
                new Vector2(5.5f, 2.5f).ToInt2(),
                new []
                {
                    new Vector2(-6.5f, -3.5f)
                }
           },
        };

        /// <summary>
        /// Cells that removeCellsAround takes out in squares.
        /// </summary>
        HashSet<Vector2Int> dropPositions = new HashSet<Vector2Int>();

        /// <summary>
        /// Number of spike strikes in phase 4 before the boss moves on to the alternate first
        /// phase.
        /// </summary>
        int spikesWaves = 4;

        #endregion

        #endregion
    }
}
