/*
 * Runs a multi-cell boss on a grid battleground. Each call to MakeMove first serves any forced
 * state (lava reveal or a pending around attack). Otherwise it runs the next entry of a fixed
 * cyclic action table built in Init, where each telegraph step such as a highlight, preview or
 * prepared attack is followed by the step that carries it out. A hit that leaves health exactly at
 * showLavaHp reveals the lava tiles, and from then on TurnFinished events drive a separate
 * countdown that places plump enemies near the player. Init must run before MakeMove, because
 * every step relies on the references it gathers.
 */
using WELSANIA.Core;
using WELSANIA.Menu;
using LordAmbermaze.Animations;
using LordAmbermaze.AI;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Environment;
using LordAmbermaze.Interactions;
using LordAmbermaze.Misc;
using LordAmbermaze.Player;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Behaviour {
    public class OctopusBehaviour : MonoBehaviour, IBehaviour, IHaveOnDeathEvent {
        /// <summary>
        /// Instantiated at each chosen minion spawn cell as a preview, parented to this object, and
        /// deactivated again by ClearMinionsPreview.
        /// </summary>
        public GameObject _minionPreviewPrefab;
        [SerializeField] private OctopusFireAttackerMulti fireAttack;
        [SerializeField] private OctopusAttacker octopusAttacker;

        /// <summary>
        /// Collected from the parent's children in Init; shown when lava is revealed and destroyed
        /// on death.
        /// </summary>
        private LavaTile[] _lavaTiles;
        private Collider2D[] _colliders;
        /// <summary>
        /// Index into actions for the next normal turn; it is not advanced while a forced state is
        /// being served.
        /// </summary>
        private int _nextPhase;
        /// <summary>
        /// Compared by equality in OnHit, so the lava appears only if a hit leaves health at
        /// exactly this value.
        /// </summary>
        [SerializeField] private int showLavaHp = 4;
        protected ICharacterEngine _characterEngine;
        private IBattleGround _battleGround;
        /// <summary>
        /// Damage dealt by the jump landing to every battle collider under the body.
        /// </summary>
        private protected DamageDetails _damageDetails = new DamageDetails(99, Group.Enemy, DamageType.BossDamage);
        private IBattleManager _battleManager;
        private IBodyTiles _bodyTiles;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        protected IAnimManager _animManager;
        protected Transform _moveTransform;
        public GameObject _minionPrefab;
        /// <summary>
        /// Minions from the latest creation wave; they are forced to die before the next wave
        /// spawns and when the boss dies.
        /// </summary>
        List<CorruptedCactus> createdCactuses = new List<CorruptedCactus>();

        List<GameObject> _minionPreviews = new List<GameObject>();
        public Vector2 MoveVector { get; private set; }
        public int MovesRemain { get; private set; }
        private int _maxMoves;
        protected bool _active;

        /// <summary>
        /// Inclusive bounds in coordinates local to BattleTransform; jump and walk directions that
        /// would put any checked body cell outside them are rejected.
        /// </summary>
        private int minX = -7;
        private int minY = -4;
        private int maxX = 7;
        private int maxY = 3;
        /// <summary>
        /// Spawns a plump only on a free tile and registers it with the battle manager; unlike
        /// cactus minions it is not tracked in a list.
        /// </summary>
        public void CreatePlump(Vector2 pos) {
            if (_battleGround.GetTileData(pos).slotType != SlotType.free) {
                return;
            }
            var battleTransform = _battleManager.BattleGround.BattleTransform;
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, pos);
            var mon = Instantiate(_plumpPrefab, pos, Quaternion.identity, battleTransform).GetComponent<IMonster>();

            _battleManager.Register(mon);
        }
        /// <summary>
        /// A PlayerNextPos of exactly zero is read as no pending move, so the player's current
        /// position is used instead.
        /// </summary>
        public Vector2 PlayerPos {
            get {
                if (_battleGround.PlayerNextPos == Vector2.zero) {
                    return _player.CurrentPos;
                }
                return _battleGround.PlayerNextPos;
            }
        }
        /// <summary>
        /// Set by PrepareCreateAndWait, read one action later by TryCreateMinion, and excluded from
        /// the next spawn search.
        /// </summary>
        private IEnumerable<Vector2> _activeCells;

        /// <summary>
        /// The eight knight-move offsets used as jump candidates.
        /// </summary>
        private Vector2[] _directions = {
            new Vector2(-2, +1), new Vector2(-1, +2), new Vector2(+1, +2), new Vector2(+2, +1),
            new Vector2(-2, -1), new Vector2(-1, -2), new Vector2(+1, -2), new Vector2(+2, -1)
        };

        IBlocker _blocker;
        protected AIManager _aIManager;
        protected IEnumerable<SlotType> _obstacleSlots;
        private MainCharacter _player;
        private ForceState forceState;
        private ForceState forceStateLaval;
        private ResistanceManager _resistanceManager;
        private IHaveDamageEvent _damageEventHolder;

        [SerializeField] GameObject _plumpPrefab;
        [SerializeField] GameObject _plumpPlaceHolder;

        private IHealth _health;
        private bool busy;
        private Action[] actions;

        private bool _needCreatePlumpWave;
        private bool _plumpPrepared;
        private bool _plumpWaveCreated;

        /// <summary>
        /// Example: once the wave is enabled, the counter climbs from 0 to 5 over five turns, the
        /// sixth turn places the placeholder, and the seventh spawns the plump, so one appears
        /// every seven turns until three exist.
        /// </summary>
        private int turnsSincePlumpCreation;
        private int delaySincePlumpCreation = 5;
        private int maxCreatedPlump = 3;
        private int createdPlump=0;

        private Vector2 plumpSpawnPoint;

        /// <summary>
        /// Border of a 5x5 square (16 points) that GetPlumpCreationPos shifts so it rings the
        /// player at a distance of two.
        /// </summary>
        List<Vector2Int> possibleSpawnPoints = new List<Vector2Int>();

        /// <summary>
        /// Shows the placeholder where the plump will appear on the next finished turn. If no
        /// position was found, it sits at zero and CreatePlump later rejects that spot unless it is
        /// free.
        /// </summary>
        private void PreparePlump() {
            _plumpPrepared = true;
            plumpSpawnPoint = GetPlumpCreationPos();
            _plumpPlaceHolder.SetActive(true);
            _plumpPlaceHolder.transform.position = plumpSpawnPoint;
        }

        /// <summary>
        /// Tries the ring points in random order without repeats, using a working copy so the list
        /// is kept, and returns the first free tile without a NoDrop component, or zero if none
        /// qualifies.
        /// </summary>
        private Vector2 GetPlumpCreationPos() {
            // Example: player next at (3,1) gives offset (1,-1), so ring point (0,4) is checked at
            // (1,3).
            Vector2 playerOffset = _battleGround.PlayerNextPos - Vector2.one * 2;
            
            var pointsToCheck = possibleSpawnPoints.ToList();
            while (pointsToCheck.Count > 0) {
                Vector2 posToCheck = Utils.RandPop(pointsToCheck)+playerOffset;
                TileData td = _battleGround.GetTileData(posToCheck);
                var noDrop = _battleGround.CheckComponent<NoDrop>(posToCheck);
                if (td.slotType == SlotType.free && noDrop==null) {
                    return posToCheck;
                }
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Runs only while the boss is alive, below the plump cap, and after the lava reveal; it
        /// alternates between counting, preparing and spawning as shown on the counters.
        /// </summary>
        private void OnTurnFinished() {
            if (_health.CurrentHealth <= 0) {
                return;
            }
            if(createdPlump>=maxCreatedPlump) {
                return;
            }
            if (_needCreatePlumpWave) {
                if (_plumpPrepared) {
                    _plumpPrepared = false;
                    _plumpPlaceHolder.SetActive(false);
                    CreatePlump(plumpSpawnPoint);
                    createdPlump++;
                } else {
                    if (turnsSincePlumpCreation == delaySincePlumpCreation) {
                        _plumpWaveCreated = true;
                        PreparePlump();
                        turnsSincePlumpCreation = 0;
                    } else {
                        turnsSincePlumpCreation++;
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: the battle manager must be found before its blocker is read, and the move
        /// behaviour must be initialised before RefreshMoveSteps, whose first result becomes
        /// _maxMoves.
        /// </summary>
        public virtual void Init(Transform moveTransform,
            ICharacterEngine characterEngine,
            ITileChecker tileChecker) {
            _moveTransform = moveTransform;
            _player = moveTransform.parent.GetComponentInChildren<MainCharacter>();
            _aIManager = transform.GetComponentInParent<AIManager>();
            _moveBehaviour = GetComponent<IMoveBehaviour>();
            _animManager = transform.GetComponentInChildren<IAnimManager>();
            _bodyTiles = moveTransform.GetComponentInChildren<IBodyTiles>();
            _characterEngine = characterEngine;
            _health = GetComponentInChildren<IHealth>();
            _tileChecker = tileChecker;
            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();
            _battleManager = moveTransform.GetComponentInParent<IBattleManager>();
            _blocker = _battleManager.Blocker;
            _moveBehaviour.Init(moveTransform, tileChecker.GetObstacleSlots());
            _colliders = moveTransform.GetComponentsInChildren<Collider2D>();
            _resistanceManager = transform.GetComponentInChildren<ResistanceManager>();
            octopusAttacker.Init(_battleManager, moveTransform);
            // Looks in the children first, then on moveTransform itself.
            _damageEventHolder = moveTransform.GetComponentInChildren<IHaveDamageEvent>() ??
            moveTransform.GetComponent<IHaveDamageEvent>();
            // Subscribed here because OnEnable subscribes only when the holder was already found.
            _damageEventHolder.OnHit += OnHit;

            RefreshMoveSteps();
            _maxMoves = MovesRemain;
            _obstacleSlots = tileChecker.GetObstacleSlots();

            // Twenty-four steps played in a loop. Each prepare step sits directly before the step
            // that executes it, so reordering entries breaks the telegraphs: MoveJump relies on
            // the MoveVector from PrepareJump, and CreationJump relies on the cells from
            // PrepareCreateAndWait.
            actions = new Action[] { PrepareCreateAndWait, CreationJump, PrepareJump, MoveJump, WaitTurn,
            PrepareFireAttack,FireAttack,WaitStun,
            WaitStun,AwakeStun,TryMoveToPlayer,TryMoveToPlayer,
            PrepareJump,MoveJump,WaitTurn, PrepareCreateAndWait, CreationJump, PrepareFireAttack,FireAttack, WaitStun,
            WaitStun,AwakeStun,TryMoveToPlayer,TryMoveToPlayer };
            _lavaTiles = transform.parent.GetComponentsInChildren<LavaTile>();
            InitPlumpCreationPos();
        }
        /// <summary>
        /// Calling this more than once would add duplicate points, which would weight those points
        /// in the random pick.
        /// </summary>
        private void InitPlumpCreationPos() {
            var size = 4;
            for (int x = 0; x <= size; x++) {
                for (int y = 0; y <= size; y++) {
                    if (x == 0 || x == size || y == 0 || y == size) {
                        possibleSpawnPoints.Add(new Vector2Int(x, y));
                    }
                }
            }
        }
        void OnEnable() {
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
            if (_damageEventHolder != null) {
                _damageEventHolder.OnHit += OnHit;
            }
        }

        void OnDisable() {
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinished);
            if (_damageEventHolder != null) {
                _damageEventHolder.OnHit -= OnHit;
            }
            SetHighlight(false);
        }

        /// <summary>
        /// Removes every highlight, preview, minion and lava tile this boss created, and kills all
        /// other enemies through the KillAll event.
        /// </summary>
        public void OnDeathEvent() {
            SetHighlight(false);
            EventManager.TriggerEvent(EventList.KillAll);
            createdCactuses.ForEach(cactus => cactus.ForceDeath());
            createdCactuses.Clear();
            octopusAttacker.SetHighlight(false);
            fireAttack.SetHighlight(false);
            ClearMinionsPreview();
            foreach (var lavaTile in _lavaTiles) {
                lavaTile.CustomDestroy();
            }
        }

        /// <summary>
        /// Scratch set of local cells rebuilt on every call to getSpawnPositions.
        /// </summary>
        private HashSet<Vector2Int> dropPositions = new HashSet<Vector2Int>();
        private void OnHit(DamageDetails damageDetails) {
            if (_health.CurrentHealth == showLavaHp) {
                OnShowLava();
            }
        }

        /// <summary>
        /// Starts from the 60 local cells with x -5..6 and y -2..2. It removes the block around the
        /// player, a larger block around the boss and the previous wave's cells. Each pick then
        /// clears the 3x3 around itself, so no two picks touch, even diagonally.
        /// </summary>
        private List<Vector2> getSpawnPositions(int pointsAmount) {
            var points = new List<Vector2>();

            dropPositions.Clear();
            for (int x = -5; x <= 6; x++) {
                for (int y = -2; y <= 2; y++) {
                    var checkPos = new Vector2Int(x, y);
                    dropPositions.Add(checkPos);
                }
            }
            // Converts the world position to a cell local to BattleTransform so it matches the
            // candidate grid.
            var playerLocalPos = (PlayerPos - (Vector2)_battleGround.BattleTransform.position).ToVector2Int();
            removeCellsAround(playerLocalPos, false);

            var octoPos = ((Vector2)transform.position - (Vector2)_battleGround.BattleTransform.position).ToVector2Int();
            removeCellsAround(octoPos, true);

            if (_activeCells != null) {
                foreach (var activeCell in _activeCells) {
                    dropPositions.Remove((activeCell - (Vector2)_battleGround.BattleTransform.position).ToVector2Int());
                }
            }

            for (int i = 0; i < pointsAmount; i++) {
                var nextIndex = UnityEngine.Random.Range(0, dropPositions.Count);
                var nextPos = dropPositions.ElementAt(nextIndex);
                removeCellsAround(nextPos, false);
                // Picks are returned in world coordinates by adding BattleTransform back.
                points.Add(nextPos.ToPosition() + (Vector2)_battleGround.BattleTransform.position);
            }
            return points;
        }

        /// <summary>
        /// Small removes the 3x3 from pos-1 to pos+1; big removes the 4x4 from pos-1 to pos+2, so
        /// for (0,0) it clears x and y -1..2.
        /// </summary>
        private void removeCellsAround(Vector2Int pos, bool big) {
            int size1 = 1;
            int size2 = big ? 2 : 1;
            for (int x = pos.x - size1; x <= pos.x + size2; x++) {
                for (int y = pos.y - size1; y <= pos.y + size2; y++) {
                    dropPositions.Remove(new Vector2Int(x, y));
                }
            }
        }

        /// <summary>
        /// Clearing forceState first lets the next MakeMove resume the action table.
        /// </summary>
        private void AroundAttack() {
            forceState = ForceState.None;
            octopusAttacker.Attack(Vector2.zero);
        }

        /// <summary>
        /// Clears the lava flag before the animation so the reveal is not repeated, then reveals
        /// the tiles when the jump animation ends.
        /// </summary>
        private void ShowLava() {
            forceStateLaval = ForceState.None;
            _animManager.Play(AnimTypes.jump, OnShowLava);
        }

        /// <summary>
        /// Also called straight from OnHit without the animation.
        /// </summary>
        private void OnShowLava() {
            _needCreatePlumpWave = true;
            foreach (var tile in _lavaTiles) {
                tile.Show();
            }
        }

        /// <summary>
        /// Gives the boss TurnsFullResistance with 2 and sets forceState, so the next MakeMove
        /// fires the around attack instead of the table.
        /// </summary>
        private void PrepareAroundAttack() {
            _resistanceManager.Add(new TurnsFullResistance(_resistanceManager, 2));
            forceState = ForceState.PrepareAroundAttack;
            octopusAttacker.PrepareAttack();
        }

        /// <summary>
        /// Priority: no moves left, then lava reveal, then pending around attack, then the next
        /// table entry.
        /// </summary>
        public void MakeMove() {
            if (MovesRemain < 1) {
                return;
            }
            if (forceStateLaval == ForceState.ShowLava) {
                _needCreatePlumpWave = true;
                ShowLava();
                return;
            }
            if (forceState == ForceState.PrepareAroundAttack) {
                AroundAttack();
                return;
            }
            actions[_nextPhase]?.Invoke();
            // Wraps the index, for example from 23 back to 0.
            _nextPhase = _nextPhase == actions.Length - 1 ? 0 : _nextPhase + 1;
        }

        /// <summary>
        /// Adds MoveVector to the boss's local position and tests four offsets from it; true means
        /// at least one falls outside the bounds.
        /// </summary>
        bool CheckVectorOut() {
            var next = (Vector2)(_moveTransform.position - _battleGround.BattleTransform.position) + MoveVector;
            foreach (var add in new Vector2[] { Vector2.zero, Vector2.one, Vector2.right, Vector2.down }) {
                var checkPos = next + add;
                if (checkPos.x > maxX || checkPos.y > maxY || checkPos.x < minX || checkPos.y < minY) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the AI for a direction from four anchor points in turn and keeps the first one that
        /// stays inside the bounds. If none does, MoveVector keeps the last answer and the tile
        /// checker is not updated.
        /// </summary>
        void RecalcMoveDirection() {
            foreach (var add in new Vector2[] { Vector2.zero, Vector2.one, Vector2.right, Vector2.down }) {
                MoveVector = _aIManager.GetMoveDirectionToPlayer((Vector2)_moveTransform.position + add, _obstacleSlots);
                if (!CheckVectorOut()) {
                    _tileChecker.UpdateChecker(MoveVector);
                    return;
                }
            }
        }
        /// <summary>
        /// If an orthogonal step would land on the player, the boss prepares the around attack
        /// instead of walking.
        /// </summary>
        private void TryMoveToPlayer() {
            if (WillStepOnPlayer()) {
                PrepareAroundAttack();
                return;
            }
            MoveToPlayer();
        }
        private void MoveToPlayer() {
            RecalcMoveDirection();
            _animManager.Play(AnimTypes.move);
            _characterEngine.Move(() => { _animManager.SetParameter(AnimParam.move, false); });
        }

        void RecalcDirection() {
            MoveVector = GetClosestJumpDirection();
            _tileChecker.UpdateChecker(MoveVector);
        }
        /// <summary>
        /// For each knight offset whose landing cells all stay inside the bounds, takes the body
        /// cell nearest the player. The offset replaces the current best only if some cell is
        /// strictly closer. The search stops early at distance zero, and the result is zero if
        /// every offset leaves the bounds.
        /// </summary>
        private Vector2 GetClosestJumpDirection() {
            var playerPos = PlayerPos;

            var min = float.MaxValue;
            var res = Vector2.zero;
            foreach (var dirVector in _directions) {
                var checkCells = _bodyTiles.GetCheckCells(dirVector, transform.position);
                var preMin = res;
                var preMinDist = min;
                bool outBorder = false;
                foreach (var cell in checkCells) {
                    var localUnitPos = (Vector2)cell - (Vector2)_battleGround.BattleTransform.position;
                    if (localUnitPos.x > maxX || localUnitPos.y > maxY || localUnitPos.x < minX || localUnitPos.y < minY) {
                        outBorder = true;
                        break;
                    }
                    var dist = (playerPos - cell).magnitude;
                    if (dist < preMinDist) {

                        preMin = dirVector;
                        preMinDist = dist;
                    }
                }
                if (outBorder == false) {
                    res = preMin;
                    min = preMinDist;
                }

                if (min == 0) {
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Public entry that stuns and idles the boss for this turn.
        /// </summary>
        public void OnExplosion() {
            _characterEngine.Wait();
            _animManager.SetParameter(AnimParam.stun, true);
        }
        private void WaitStun() {
            _animManager.SetParameter(AnimParam.stun, true);
            _characterEngine.Wait();
            busy = true;
        }
        private void AwakeStun() {
            _animManager.SetParameter(AnimParam.stun, false);
            _characterEngine.Wait();
            busy = false;
        }
        /// <summary>
        /// The minimum distance carries over between directions, so it returns true as soon as any
        /// body cell after any orthogonal step lands exactly on the player.
        /// </summary>
        private bool WillStepOnPlayer() {
            var playerPos = PlayerPos;
            var min = float.MaxValue;
            var checkDirections = new Vector2[] {
                Vector2.left,
                Vector2.right,
                Vector2.up,
                Vector2.down
            };
            foreach (var checkDirection in checkDirections) {
                var checkCells = _bodyTiles.GetCheckCells(checkDirection, transform.position);
                foreach (var cell in checkCells) {
                    var dist = (playerPos - cell).magnitude;
                    if (dist < min) {
                        min = dist;
                    }
                }
                if (min == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recalculates up to 20 more times until the tile checker reports the move possible; the
        /// red highlight is shown whatever the outcome.
        /// </summary>
        private void PrepareJump() {
            RecalcDirection();
            for (int i = 0; i < 20; i++) {
                if (_tileChecker.CouldMove()) {
                    break;
                }
                RecalcDirection();
            }

            SetHighlight(true);
            busy = true;
        }

        /// <summary>
        /// Keyed by this object's instance ID, so removing it clears only this boss's cells.
        /// </summary>
        private void SetHighlight(bool active) {
            if (active) {
                SingletonOne<CellHighlightManager>.Instance.PermanentBlinkCells(GetInstanceID(), _bodyTiles.GetMoveCells(MoveVector), CellHighlightType.Red);
            } else {
                SingletonOne<CellHighlightManager>.Instance.RemovePermanentBlinkCells(GetInstanceID());
            }
        }

        /// <summary>
        /// After landing, it first kills the player if they share a body cell, then damages every
        /// collider under the body; the boss also gains TurnsFullResistance with 2.
        /// </summary>
        private void MoveJump() {
            SetHighlight(false);
            _animManager.Play(AnimTypes.jump);
            SoundManager.PlaySound(SoundType.jump_monster);
            _characterEngine.Jump(() => {
                CheckEnemyColliders();
                JumpAttack();
            }, false, 0.5f);
            busy = false;
            _resistanceManager.Add(new TurnsFullResistance(_resistanceManager, 2));
        }

        void JumpAttack() {
            var attackedColliders = GetAttackedColliders(Vector2.zero);
            DoDamage(attackedColliders);
        }

        void CheckEnemyColliders() {
            var playerPos = PlayerPos;
            foreach (var cell in _bodyTiles.GetCheckCells(Vector2.zero, transform.position)) {
                // A 0.1 tolerance absorbs float drift in the compared positions.
                if ((playerPos - cell).magnitude < .1f) {
                    _player.InstantDeath();
                }
            }
        }
        /// <summary>
        /// The boss's own colliders are disabled during the query so it cannot hit itself, and the
        /// HashSet counts a collider spanning several cells once.
        /// </summary>
        protected IEnumerable<IBattleCollider> GetAttackedColliders(Vector2 moveVector) {
            foreach (var collider in _colliders) {
                collider.enabled = false;
            }
            var attackedSet = new HashSet<IBattleCollider>();
            foreach (var cell in _bodyTiles.GetCheckCells(moveVector, transform.position)) {
                foreach (var collider in _battleManager.BattleGround.CheckComponents<IBattleCollider>(cell)) {
                    attackedSet.Add(collider);
                }
            }
            foreach (var collider in _colliders) {
                collider.enabled = true;
            }
            return attackedSet;
        }

        protected virtual DamageDetails GetDamageDetails() {
            return _damageDetails;
        }
        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders) {
            foreach (var battleCollider in attackedColliders) {
                battleCollider?.Hit(GetDamageDetails());
            }
        }
        /// <summary>
        /// A cell is usable when its tile is free, holds no battle collider and is not the player's
        /// next position; TryCreateMinion applies the same test inline.
        /// </summary>
        private bool AvailableCreate(Vector2 deltaPos) {
            var checkPos = (Vector2)_moveTransform.position + deltaPos;

            var tileData = _battleGround.GetTileData(checkPos);
            var battleCollider = _battleGround.CheckComponent<IBattleCollider>(checkPos);
            var playerPos = _battleGround.PlayerNextPos;
            return tileData.slotType == SlotType.free
            && battleCollider == null
            && checkPos != playerPos;
        }
        private Vector2 GetCheckPos(Vector2 deltaPos) {
            var checkPos = (Vector2)_moveTransform.position + deltaPos;
            return checkPos;
        }

        /// <summary>
        /// Moves stay blocked until TryCreateMinion unblocks them in the animation callback.
        /// </summary>
        private void CreationJump() {
            _blocker.Block(Blocks.MOVES);
            ClearMinionsPreview();
            _animManager.Play(AnimTypes.attack, TryCreateMinion);
            busy = false;
        }

        private void PrepareFireAttack() {
            fireAttack.PrepareAttack();
            busy = true;
        }

        /// <summary>
        /// The callback sets the stun animation, matching the WaitStun steps that follow FireAttack
        /// in the table.
        /// </summary>
        private void FireAttack() {
            _resistanceManager.Add(new TurnsFullResistance(_resistanceManager, 2));
            fireAttack.Attack(Vector2.zero, OnFireAttack);
            busy = false;
        }

        private void OnFireAttack() {
            _animManager.SetParameter(AnimParam.stun, true);
        }

        private void WaitTurn() {
            _characterEngine.Wait();
        }
        public bool Wait() {
            _characterEngine.Wait();
            return true;
        }
        protected void Attack(Action onAttack = null) {
            _characterEngine.PrepareAttack(null, true);
        }
        protected void Move() {
            _animManager.Play(AnimTypes.move);
            _characterEngine.Move(() => { _animManager.SetParameter(AnimParam.move, false); });
        }
        protected void MetObstacle() {
            _characterEngine.MetObstacle();
        }
        protected virtual void Connect() {
            _characterEngine.TryConnect();
        }
        public virtual void OnMoveDone() {
            _moveBehaviour.OnMoveDone();
        }

        protected bool HaveMaxMoves() {
            return MovesRemain == _maxMoves;
        }
        /// <summary>
        /// With all set, MovesRemain drops to zero; otherwise by one, for example from 2 to 1.
        /// </summary>
        public void SpendMove(bool all = false) {
            var movesToSpend = all ? MovesRemain : 1;
            MovesRemain -= movesToSpend;
        }
        public void RefreshMoveSteps() {
            MovesRemain = _moveBehaviour.GetMaxMoves();
        }
        public virtual void OnChangeState(bool active) {
            _active = active;
            _moveBehaviour.OnChangeState(active);
        }

        /// <summary>
        /// Checks every previewed cell again at spawn time, because the tiles may have filled or
        /// the player may have moved there since the preview; previous minions die first.
        /// </summary>
        private void TryCreateMinion() {
            _resistanceManager.Add(new TurnsFullResistance(_resistanceManager, 2));
            _blocker.Unblock(Blocks.MOVES);
            createdCactuses.ForEach(cactus => cactus.ForceDeath());
            createdCactuses.Clear();
            foreach (var pos in _activeCells) {
                var tileData = _battleGround.GetTileData(pos);
                var battleCollider = _battleGround.CheckComponent<IBattleCollider>(pos);
                var playerPos = _battleGround.PlayerNextPos;
                if (tileData.slotType == SlotType.free && battleCollider == null && pos != playerPos) {
                    CreateMinion(pos);
                }
            }
        }

        /// <summary>
        /// Picks four cells, shows previews and yellow cells keyed by instance ID, and tells the
        /// existing minions to prepare their explosion before they are replaced.
        /// </summary>
        private void PrepareCreateAndWait() {
            busy = true;
            _activeCells = getSpawnPositions(4);
            foreach (var pos in _activeCells) {
                var previewObj = Instantiate(_minionPreviewPrefab, pos, Quaternion.identity, transform);
                _minionPreviews.Add(previewObj);
            }
            createdCactuses.ForEach(cactus => cactus.PrepareExplosion());

            SingletonOne<CellHighlightManager>.Instance.SetCellsColor(GetInstanceID(), _activeCells, CellHighlightType.Yellow);
        }

        /// <summary>
        /// Previews are deactivated, not destroyed.
        /// </summary>
        private void ClearMinionsPreview() {
            foreach (var obj in _minionPreviews) {
                obj.SetActive(false);
            }
            _minionPreviews.Clear();
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(GetInstanceID());
        }

        public void CreateMinion(Vector2 pos) {
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, pos);
            // Parented to BattleTransform and tracked so later waves and the boss's death can
            // remove it.
            var cactus = Instantiate(_minionPrefab, pos, Quaternion.identity, _battleGround.BattleTransform).GetComponent<CorruptedCactus>();
            createdCactuses.Add(cactus);
        }
    }
}
