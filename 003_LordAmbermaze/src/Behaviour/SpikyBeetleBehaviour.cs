/*
 * Drives a boss that starts parked off the board and appears through Show. It then loops through a
 * move turn, an attack turn and a rest turn, and every eight counted turns it spawns a wave of
 * spider minions. A wave takes two turns: StartMinionsWave places preview objects beside the boss,
 * and the next MakeMove turns each preview into a registered spider if its tile is still empty,
 * has no collider and is not the player's next cell. Every hit grants four turns of full
 * resistance. The second hit queues a disappear turn and then a phase-change attack that kills and
 * destroys the boss. needWait makes the first regular action after a special turn only clear the
 * stun pose.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Behaviour
{
    public class SpikyBeetleBehaviour : MoveAttackBehaviour
    {
        public GameObject _minionPreviewPrefab;
        public GameObject _minionSpiderPrefab;
        /// <summary>
        /// Extra distance added to the 1000-unit off-board offset applied in Init.
        /// </summary>
        [SerializeField] private int koef = 100;

        [SerializeField] private MultiBeamAttacker beamAttacker;
        [SerializeField] private JuckAroundAttack octopusAttacker;

        [SerializeField] private bool isLeft;

        private List<GameObject> _minionPreviews = new List<GameObject>();
        private bool _prepared;

        private bool _prepareCreateMinions;

        private bool waitAfterAttack;

        /// <summary>
        /// Position captured in Awake; Show moves the boss back to it, and SetHighlight measures
        /// its offset from it.
        /// </summary>
        private Vector2 _initPos;
        /// <summary>
        /// -1 means no wave is pending; MinionsWaveCreation places previews only while this is 0 or
        /// more.
        /// </summary>
        private int minionsWaveCount = -1;
        private IPrepareAttack attackerPrepare;
        private BattleManager _battleManager;
        /// <summary>
        /// Incremented on move turns and attack turns; a wave starts once it reaches 8 while the
        /// boss is not prepared.
        /// </summary>
        private int movesSinseMinionsCreation;
        private IBattleGround _battleGround;
        private bool summoned;
        /// <summary>
        /// True until the first MakeMove that gets past the phase checks; that turn becomes the
        /// summon turn.
        /// </summary>
        private bool prepareSummon = true;
        private IBodyTiles _bodyTiles;
        private MainCharacter _player;
        private IHaveDamageEvent _damageEventHolder;
        private bool needChangePhase;
        /// <summary>
        /// While true, TryMove, Move and Wait only clear the stun pose and reset this flag instead
        /// of acting.
        /// </summary>
        private bool needWait = true;
        private bool prepareDisappear;
        /// <summary>
        /// Number of hits taken; the second hit queues the phase change.
        /// </summary>
        private int hitted;

        /// <summary>
        /// Clears the prepared attacker's effects only when it implements IClearable.
        /// </summary>
        public void RemoveEffects()
        {
            (attackerPrepare as IClearable)?.Clear();
        }


        [SerializeField] private UnityEvent _prepareEvent;
        [SerializeField] private UnityEvent _activeEvent;

        /// <summary>
        /// Offsets from the boss position where minion previews are placed; isLeft picks this set,
        /// otherwise the right-hand set is used.
        /// </summary>
        private Vector2[] minionsCreatePositionsLeft = new Vector2[]
        {
            new Vector2(2, 0),
            new Vector2(2, -1),
        };

        private Vector2[] minionsCreatePositionsRight = new Vector2[]
        {
            new Vector2(-1, 0),
            new Vector2(-1, -1),
        };

        private ResistanceManager _resistanceManager;

        private void Awake()
        {
            _initPos = gameObject.transform.position;
        }


        /// <summary>
        /// Removes the blinking warning, hides pending previews and has the engine destroy the
        /// character.
        /// </summary>
        private void OnDisable()
        {
            SetHighlight(false);
            foreach (GameObject preview in _minionPreviews)
            {
                preview.SetActive(false);
            }

            _characterEngine.CustomDestroy();
        }

        /// <summary>
        /// The blink cells from GetMoveCells are shifted by _initPos minus the current position.
        /// While parked 1100 units off on both axes, that shift is (-1100,-1100).
        /// </summary>
        private void SetHighlight(bool active)
        {
            if (active)
            {
                Vector2 delta = _initPos - (Vector2)gameObject.transform.position;
                SingletonOne<CellHighlight.CellHighlightManager>.Instance.PermanentBlinkCells(GetInstanceID(),
                    _bodyTiles.GetMoveCells(delta), CellHighlightType.Red);
            }
            else
            {
                SingletonOne<CellHighlight.CellHighlightManager>.Instance.RemovePermanentBlinkCells(GetInstanceID());
            }
        }

        /// <summary>
        /// Looks up the player, resistance manager, attacker, battle manager, ground and body
        /// tiles. It then draws the blinking warning and only afterwards parks the boss off the
        /// board by 1000 + koef on both axes; with koef 100 that is 1100 units. The damage source
        /// is taken from a child first, then from the transform itself.
        /// </summary>
        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            _player = moveTransform.parent.GetComponentInChildren<MainCharacter>();
            _resistanceManager = transform.GetComponentInChildren<ResistanceManager>();
            _moveBehaviour.RecalcMoveDirection();
            Vector2 direction = MoveVector.Direction();
            _animManager.Turn(direction);
            attackerPrepare = moveTransform.GetComponentInChildren<IPrepareAttack>();
            _battleManager = moveTransform.GetComponentInParent<BattleManager>();
            _battleGround = _battleManager.BattleGround;
            _bodyTiles = moveTransform.GetComponentInChildren<IBodyTiles>();

            SetHighlight(true);
            gameObject.transform.position = (Vector2)gameObject.transform.position + new Vector2(1000 + koef, 1000 + koef);

            _damageEventHolder = moveTransform.GetComponentInChildren<IHaveDamageEvent>() ??
                                 moveTransform.GetComponent<IHaveDamageEvent>();
            _damageEventHolder.OnHit += OnHit;
        }


        /// <summary>
        /// Registers the boss on the battleground with the offset back to _initPos and moves it
        /// there. It then plays the teleport-in animation and forces a pit on the player if they
        /// stand on a body cell.
        /// </summary>
        public void Show()
        {
            _characterEngine.AddToBattleGround(_initPos - (Vector2)gameObject.transform.position);
            gameObject.transform.position = _initPos;
            _characterEngine.OnChangePosition();
            
            _animManager.Play(AnimTypes.teleport_in);
            CheckEnemyColliders();
        }

        private void ActivateShield()
        {
            _resistanceManager.Add(new TurnsFullResistance(_resistanceManager, 4));
        }

        /// <summary>
        /// Each hit adds a four-turn full resistance. From the second hit on, a disappear is queued
        /// unless a phase change is already pending.
        /// </summary>
        private void OnHit(LordAmbermaze.Damage.DamageDetails damageDetails)
        {
            ActivateShield();
            hitted++;
            if (hitted > 1 && !needChangePhase)
            {
                NeedChangePhase();
            }
        }

        private void NeedChangePhase()
        {
            prepareDisappear = true;
        }

        /// <summary>
        /// When the octopus attack completes, the active event fires, the monster dies and the
        /// engine destroys the character.
        /// </summary>
        private void ChangePhase()
        {
            octopusAttacker.Attack(Vector2.zero, () =>
            {
                _activeEvent?.Invoke();
                GetComponent<Monster>().Death(true);
                _characterEngine.CustomDestroy();
            });
        }

        /// <summary>
        /// Fires the prepare event, hides the beam zones and telegraphs the octopus attack. Setting
        /// needChangePhase makes the next turn run ChangePhase.
        /// </summary>
        private void PrepareDissapear()
        {
            _prepareEvent?.Invoke();
            beamAttacker.HideAttackZones();
            octopusAttacker.PrepareAttack();
            needChangePhase = true;
            prepareDisappear = false;
        }

        /// <summary>
        /// Every turn starts with the minion wave step. Then the first matching special state takes
        /// the turn: disappear, phase change, summon, or wave start, each setting needWait.
        /// Otherwise the boss cycles: a move turn sets _prepared, the next turn attacks and sets
        /// waitAfterAttack, and the turn after that clears waitAfterAttack and needWait.
        /// </summary>
        public override void MakeMove()
        {
            if (MovesRemain < 1) return;

            // Spawns minions from the previous turn's previews and, while a wave is starting,
            // places new previews.
            MinionsWaveCreation();
            if (prepareDisappear)
            {
                needWait = true;
                PrepareDissapear();
                return;
            }

            if (needChangePhase)
            {
                needWait = true;
                ChangePhase();
                return;
            }

            // The first time this is reached, prepareSummon becomes summoned, so this turn runs as
            // the summon turn below.
            if (prepareSummon)
            {
                summoned = true;
                prepareSummon = false;
                needWait = true;
            }

            // Removes the blinking warning and forces a pit on the player if they overlap the
            // body.
            if (summoned)
            {
                SetHighlight(false);
                summoned = false;
                CheckEnemyColliders();
                needWait = true;
                return;
            }


            _moveBehaviour.RecalcMoveDirection();
            Vector2 direction = MoveVector.Direction();
            _animManager.Turn(direction);
            _tileChecker.UpdateChecker(direction);

            // After 8 counted move or attack turns, the next unprepared turn places previews
            // instead of acting and resets the count.
            if (movesSinseMinionsCreation >= 8 && !_prepared)
            {
                StartMinionsWave();
                needWait = true;
                return;
            }

            if (_prepareCreateMinions)
            {
                _prepareCreateMinions = false;
                JustWait();
            }

            // Attack turn: the attack is prepared with WaitStun as its callback, and
            // waitAfterAttack makes the following turn a rest.
            if (_prepared)
            {
                _prepared = false;
                waitAfterAttack = true;
                Attack();
                movesSinseMinionsCreation++;
            }
            else if (waitAfterAttack)
            {
                // Rest turn: clearing needWait lets the next move turn actually move.
                waitAfterAttack = false;
                needWait = false;
            }
            else
            {
                // Move turn: marks the next turn as the attack and clears the stun pose before
                // trying to move.
                _prepared = true;
                _animManager.SetParameter(AnimParam.stun, false);
                TryMove();
                movesSinseMinionsCreation++;
            }
        }


        private void WaitStun()
        {
            _animManager.SetParameter(AnimParam.stun, true);
        }

        private void AwakeStun()
        {
            _animManager.SetParameter(AnimParam.stun, false);
            needWait = false;
        }

        /// <summary>
        /// Uses PlayerNextPos unless it equals the zero vector, and in that case reads the player's
        /// current position instead.
        /// </summary>
        public Vector2 PlayerPos => _battleGround.PlayerNextPos == Vector2.zero ? _player.CurrentPos : _battleGround.PlayerNextPos;

        /// <summary>
        /// For each body cell at the current position, a player within 0.1 units of it gets the Pit
        /// cell effect forced on them.
        /// </summary>
        private void CheckEnemyColliders()
        {
            foreach (Vector2 cell in _bodyTiles.GetCheckCells(Vector2.zero, (Vector2) transform.position))
            {
                if ((PlayerPos - cell).magnitude < 0.1f)
                {
                    _player.GetComponentInChildren<LordAmbermaze.Battle.ICellEffector>().ForceEffect("Pit");
                }
            }
        }

        /// <summary>
        /// With needWait set, only the stun pose and the flag are cleared. Otherwise it moves if
        /// the way is free, or connects if the checker asks for it.
        /// </summary>
        private void TryMove()
        {
            if (needWait)
            {
                AwakeStun();
                return;
            }
            if (_tileChecker.CouldMove())
            {
                Vector2 direction = MoveVector.Direction();
                _animManager.Turn(direction);
                Move();
            }
            else if (_tileChecker.ShouldConnect())
            {
                Connect();
            }
        }

        /// <summary>
        /// Applies the same needWait gate as TryMove, returning false. Otherwise it returns true if
        /// a move or connection starts in the direction reported after _moveBehaviour.Wait, and
        /// falls back to Attack with false.
        /// </summary>
        public override bool Wait()
        {
            if (needWait)
            {
                AwakeStun();
                return false;
            }

            _moveBehaviour.Wait();
            Vector2 direction = MoveVector.Direction();
            _tileChecker.UpdateChecker(direction);

            if (_tileChecker.CouldMove())
            {
                _animManager.Turn(direction);
                Move();
                return true;
            }

            if (_tileChecker.ShouldConnect())
            {
                Connect();
                return true;
            }

            Attack();
            return false;
        }

        private void JustWait()
        {
            _characterEngine.Wait();
        }

        /// <summary>
        /// onAttack is not used; WaitStun is always passed, so the stun pose is set through the
        /// engine's attack callback.
        /// </summary>
        protected override void Attack(Action onAttack = null)
        {
            _characterEngine.PrepareAttack(() => WaitStun());
        }

        protected override void Move()
        {
            if (needWait)
            {
                AwakeStun();
                return;
            }

            // Prepare is handed to the engine's move as its callback, so the attacker's
            // PrepareAttack runs through the move.
            _characterEngine.Move(Prepare, false);
        }

        private void Prepare()
        {
            attackerPrepare.PrepareAttack();
        }


        /// <summary>
        /// Resets the turn count and sets the wave counter to 0, so MinionsWaveCreation places
        /// previews right away.
        /// </summary>
        private void StartMinionsWave()
        {
            movesSinseMinionsCreation = 0;
            minionsWaveCount = 0;
            MinionsWaveCreation();
        }

        /// <summary>
        /// With count 0, one preview is placed per offset; the count becomes 1 and is set back to
        /// -1, so each wave places previews once. The next call spawns minions from those previews
        /// and, with the count at -1, places no more.
        /// </summary>
        private void MinionsWaveCreation()
        {
            foreach (GameObject preview in _minionPreviews)
            {
                preview.SetActive(false);
                Vector2 previewPosition = preview.transform.position;
                preview.SetActive(false);
                TileData tileData = _battleGround.GetTileData(previewPosition);
                IBattleCollider battleCollider = _battleGround.CheckComponent<IBattleCollider>(previewPosition);
                Vector2 playerPos = _battleGround.PlayerNextPos;
                // A preview becomes a minion only on an empty slot with no battle collider and
                // more than 0.1 units from the player's next position; otherwise it is dropped.
                if (tileData.slotType == SlotType.Empty && battleCollider == null &&
                    Vector2.Distance(previewPosition, playerPos) > 0.1f)
                {
                    CreateMinion(preview.transform.position);
                }
            }

            // Previews leave the list whether or not they spawned a minion; they were deactivated
            // above.
            _minionPreviews.Clear();
            if (minionsWaveCount < 0) return;
            
            Vector2[] createPoses = isLeft ? minionsCreatePositionsLeft : minionsCreatePositionsRight;
            foreach (Vector2 pos in createPoses)
            {
                GameObject previewObj = Instantiate(_minionPreviewPrefab, pos + (Vector2) _characterTransform.position,
                    Quaternion.identity,
                    _battleGround.BattleTransform);
                _minionPreviews.Add(previewObj);
            }

            minionsWaveCount++;
            if (minionsWaveCount > 0) minionsWaveCount = -1;
        }

        /// <summary>
        /// Plays the appear effect, creates the spider under the battle transform and registers its
        /// IMonster with the battle manager.
        /// </summary>
        public void CreateMinion(Vector2 pos)
        {
            Transform _battlePanelTransform = _battleManager.BattleGround.BattleTransform;
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, pos);
            GameObject newMinion = Instantiate(_minionSpiderPrefab, pos, Quaternion.identity, _battlePanelTransform);
            IMonster monsterComponent = newMinion.GetComponent<IMonster>();
            _battleManager.Register(monsterComponent);
        }
    }
}
