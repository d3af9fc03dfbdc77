/*
 * Moves one unit on the battle grid turn by turn, acting on what its IBehaviour chooses. Each
 * step, jump or push first claims its destination cells as TileData, then the mover animates it.
 * On finish the cells are rebuilt at the new position and the behaviour may chain another step, up
 * to _movesInTurn. A unit blocked by another joins that unit's _waiting list and is told once
 * whether the blocker moved or stayed; waiting chains that loop back are refused. Attacks are held
 * until OnAllMovementsStarted, and NewTurn must run before each turn to reset the per-turn state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Behaviour.Push;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    /// <summary>
    /// Carries out the decisions of a unit's behaviour: steps, jumps and attacks, the unit's cells
    /// on the tile map, pushes, and waiting on a unit that holds the way (a connection). After a
    /// step the behaviour is asked for its next one while it has moves left in the turn.
    /// </summary>
    public class CharacterEngine : MonoBehaviour, ICharacterEngine, IMoveConnector, IMoveConnecteable, IPushable
    {
        protected Transform _moveTransform;
        protected IBattleManager _battleManager;
        protected BattleGround _battleGround;
        protected IBehaviour _behaviour;
        protected TileChecker _tileChecker;
        protected IMover _mover;
        protected IAttacker _attacker;
        protected IBodyTiles _bodyTiles;

        private IMonster _owner;
        private SlotType _slotType;
        private IBattleCollider _battleCollider;
        private IPushBehaviour _pushBehaviour;
        /// <summary>
        /// Cells this unit claims on the battle ground, each pointing back to this engine;
        /// AddToBattleGround clears and rebuilds them.
        /// </summary>
        private readonly List<TileData> _tilesData = new List<TileData>();

        private Action _onMoveStart;
        private Action _onMoveFinish;
        /// <summary>
        /// Attack held until every unit has started moving; it runs at most once and is dropped by
        /// NewTurn and CustomDestroy.
        /// </summary>
        private Action _preparedAttack;
        /// <summary>
        /// Engines blocked by this one; NotifyWaiting tells each of them once, then empties the
        /// list.
        /// </summary>
        private readonly List<CharacterEngine> _waiting = new List<CharacterEngine>();
        /// <summary>
        /// The blocker this engine waits on; RegisterNextMove follows these links to find loops.
        /// </summary>
        private CharacterEngine _waitingFor;

        /// <summary>
        /// Set once the unit has stepped, attacked, waited or spent all its moves; TryConnect will
        /// not wait on a blocker that has this set.
        /// </summary>
        private bool _moveMade;
        /// <summary>
        /// True only after a real step or jump; if it is still false at OnAllMovementsStarted,
        /// waiters learn that this unit stays.
        /// </summary>
        private bool _moved;
        private bool _allMovementsStarted;
        /// <summary>
        /// Reset only by NewTurn, so a second failed connection in the same turn spends the whole
        /// turn.
        /// </summary>
        private bool _connectionFailed;
        private bool _destroyed;
        /// <summary>
        /// Also sets step speed to 1 + _stepsInTurn, so later steps run faster.
        /// </summary>
        private int _stepsInTurn;
        private int _movesInTurn = 1;
        /// <summary>
        /// Counts pending push-next-frame and delayed-jump coroutines.
        /// </summary>
        private int _delayedMoves;

        public bool MoveMade => _moveMade;
        public IBattleCollider BattleCollider => _battleCollider;

        /// <summary>
        /// A jump is still waiting for its delay.
        /// </summary>
        public bool IsBusy => _delayedMoves > 0;

        public IReadOnlyList<TileData> TilesData => _tilesData;

        private bool IsGone => _destroyed || _owner == null || _owner.Killed;

        /// <summary>
        /// _attacker ??= keeps an attacker set earlier by ChangeAttacker. The mover must get the
        /// transform and the body tiles must be found before the last call, which claims the
        /// starting cells.
        /// </summary>
        public void Init(IMonster owner, IBattleManager battleManager, IBehaviour behaviour, TileChecker tileChecker,
            SlotType slotType, IBattleCollider battleCollider)
        {
            _owner = owner;
            _moveTransform = transform;
            _battleManager = battleManager;
            _battleGround = battleManager.BattleGround as BattleGround;
            _behaviour = behaviour;
            _tileChecker = tileChecker;
            _slotType = slotType;
            _battleCollider = battleCollider;
            _bodyTiles = GetComponentInChildren<IBodyTiles>();
            _attacker ??= GetComponentInChildren<IAttacker>();
            _mover = GetComponentInChildren<IMover>() ?? gameObject.AddComponent<Mover>();
            _mover.Init(_moveTransform);
            _destroyed = false;
            OnChangePosition();
        }

        #region Turn

        /// <summary>
        /// Starts a new turn for the unit, once its behaviour has counted its moves.
        /// </summary>
        public void NewTurn()
        {
            // At least one step is allowed even if the behaviour reports 0 moves; with MovesRemain
            // 3, up to three steps chain in OnMoveFinish.
            _movesInTurn = Mathf.Max(1, _behaviour != null ? _behaviour.MovesRemain : 1);
            _moveMade = false;
            _moved = false;
            _allMovementsStarted = false;
            _connectionFailed = false;
            _stepsInTurn = 0;
            _preparedAttack = null;
            _waitingFor = null;
            _waiting.Clear();
        }

        /// <summary>
        /// Every unit has started its move: prepared attacks strike now, and units still waiting
        /// on this one learn that it stays.
        /// </summary>
        public void OnAllMovementsStarted()
        {
            _allMovementsStarted = true;
            // The attack is cleared before it runs, so a re-entrant call cannot fire it twice.
            var attack = _preparedAttack;
            _preparedAttack = null;
            attack?.Invoke();
            // A unit that moved already told its waiters in StartMove.
            if (!_moved)
            {
                NotifyWaiting(false);
            }
        }

        /// <summary>
        /// A zero direction spends the move instead, and onMoveFinish is not called. Speed example:
        /// on the second step _stepsInTurn is 1, so the speed is 2; noAccelerate keeps it at 1.
        /// </summary>
        public void Move(Action onMoveFinish = null, bool spendAll = true, bool noAccelerate = false)
        {
            Vector2 direction = _behaviour.MoveVector.Direction();
            if (direction == Vector2.zero)
            {
                SpendMove(spendAll);
                return;
            }

            float speed = noAccelerate ? 1f : 1f + _stepsInTurn;
            StartMove(direction, onMoveFinish, spendAll, speed, 0f);
        }

        /// <summary>
        /// The full vector is used, not reduced to one direction. Unlike Move, a zero vector still
        /// calls the finish callback at once.
        /// </summary>
        public void Jump(Action onJumpFinish = null, bool spendAll = true, float delay = 0f)
        {
            Vector2 vector = _behaviour.MoveVector;
            if (vector == Vector2.zero)
            {
                SpendMove(spendAll);
                onJumpFinish?.Invoke();
                return;
            }

            // A jump takes as long as one step, however far it goes.
            StartMove(vector, onJumpFinish, spendAll, vector.magnitude, delay);
        }

        /// <summary>
        /// The direction is captured now, so later changes to MoveVector do not retarget the
        /// strike. Waiters are released because the unit stays. Late preparations fire at once.
        /// </summary>
        public void PrepareAttack(Action onAttack = null, bool spendAll = true)
        {
            _moveMade = true;
            Vector2 direction = _behaviour.MoveVector.Direction();
            _preparedAttack = () => Attack(direction, onAttack);
            _behaviour.SpendMove(spendAll);
            NotifyWaiting(false);

            if (_allMovementsStarted)
            {
                OnAllMovementsStarted();
            }
        }

        /// <summary>
        /// Strikes immediately, without spending a move or releasing waiters.
        /// </summary>
        public void UrgentAttack()
        {
            _moveMade = true;
            Attack(_behaviour.MoveVector.Direction(), null);
        }

        public void Wait()
        {
            _moveMade = true;
            _behaviour.SpendMove(true);
            NotifyWaiting(false);
        }

        /// <summary>
        /// A partial spend that leaves MovesRemain at 1 or more keeps the unit undecided, and its
        /// waiters keep waiting.
        /// </summary>
        public void SpendMove(bool all)
        {
            _behaviour.SpendMove(all);
            if (all || _behaviour.MovesRemain < 1)
            {
                _moveMade = true;
                NotifyWaiting(false);
            }
        }

        /// <summary>
        /// The first step of the turn is blocked: the behaviour may turn or act otherwise.
        /// </summary>
        public void MetObstacle()
        {
            // The behaviour's Wait returning false means it declined, so the whole turn is spent.
            if (!_behaviour.Wait())
            {
                SpendMove(true);
            }
        }

        public void TryConnect()
        {
            // Only the first other engine among the tile checker's connectors is taken as the
            // blocker.
            var connectors = _tileChecker.GetConnectors().OfType<CharacterEngine>().Where(e => e != this).ToList();
            var blocker = connectors.FirstOrDefault();
            // A blocker that has already acted or is destroyed will never notify, so the
            // connection fails at once, still within this call.
            if (_connectionFailed || blocker == null || blocker._moveMade || blocker._destroyed)
            {
                OnConnectionMove(false);
                return;
            }

            var chain = new HashSet<string> { GetInstanceID().ToString() };
            // Example: if A waits on B and B tries to wait on A, the chain holds B, following B's
            // _waitingFor reaches B again, and the result is -1, so B gives up instead of
            // deadlocking.
            if (blocker.RegisterNextMove(chain) < 0)
            {
                OnConnectionMove(false);
                return;
            }

            _waitingFor = blocker;
            blocker._waiting.Add(this);
        }

        /// <summary>
        /// Follows the chain of units waiting on each other; -1 when it comes back to a unit
        /// already in it.
        /// </summary>
        public int RegisterNextMove(HashSet<string> moveSet)
        {
            if (!moveSet.Add(GetInstanceID().ToString()))
            {
                return -1;
            }
            // Returns the chain length at a unit that waits on no one; for A→B→C it gives 3.
            return _waitingFor != null ? _waitingFor.RegisterNextMove(moveSet) : moveSet.Count;
        }

        /// <summary>
        /// The unit this one waited on has moved away, or stays.
        /// </summary>
        public void OnConnectionMove(bool moved)
        {
            // Cleared first, so this engine no longer links into other chains.
            _waitingFor = null;
            if (IsGone)
            {
                return;
            }

            if (moved)
            {
                Vector2 direction = _behaviour.MoveVector.Direction();
                // The way is checked again with the current direction before stepping into the
                // freed cell.
                _tileChecker.UpdateChecker(direction);
                if (_tileChecker.CouldMove())
                {
                    (_behaviour as IBehaviourConnection)?.OnConnectionMove(direction);
                    // A connection step does not spend all moves and keeps the turn's
                    // acceleration.
                    StartMove(direction, null, false, 1f + _stepsInTurn, 0f);
                    return;
                }
            }

            if (_connectionFailed)
            {
                SpendMove(true);
                return;
            }

            _connectionFailed = true;
            if (!_behaviour.Wait())
            {
                SpendMove(true);
            }
        }

        public void SubscribeOnMoveStart(Action action)
        {
            // _onMoveStart fires in StartMove before motion; _onMoveFinish fires after the cells
            // are rebuilt and before the per-call finish callback.
            _onMoveStart += action;
        }

        public void SubscribeOnMoveFinish(Action action)
        {
            _onMoveFinish += action;
        }

        public void UnSubscribeOnMoveFinish(Action action)
        {
            _onMoveFinish -= action;
        }

        public void ChangeAttacker(IAttacker attacker)
        {
            _attacker = attacker;
        }

        /// <summary>
        /// The destroyed flag stops delayed jumps and pushes; waiters are released with false so
        /// they do not wait forever.
        /// </summary>
        public void CustomDestroy()
        {
            _destroyed = true;
            _preparedAttack = null;
            _mover?.Stop();
            NotifyWaiting(false);
            if (_battleGround != null && _owner != null)
            {
                _battleGround.Unregister(_owner);
            }
        }

        #endregion

        #region Tiles

        /// <summary>
        /// Claims the cells the body will cover after shifting by direction. Without body tiles, it
        /// claims one cell: at position (3,4) with direction (1,0) the cell is (4,4), before Snap.
        /// </summary>
        public virtual void AddToBattleGround(Vector2 direction)
        {
            _tilesData.Clear();
            var cells = _bodyTiles != null
                ? _bodyTiles.GetCheckCells(direction)
                : new List<Vector2> { (Vector2)_moveTransform.position + direction };
            foreach (var cell in cells)
            {
                Vector2 pos = _battleGround != null ? _battleGround.Snap(cell) : cell;
                _tilesData.Add(new TileData(pos, this, _slotType, _battleCollider));
            }
        }

        public virtual void OnChangePosition()
        {
            // A zero shift claims the cells at the current position.
            AddToBattleGround(Vector2.zero);
        }

        #endregion

        #region Push

        public void Push(Vector2Int pushDirection, Action callback, bool noPushDelay)
        {
            // The callback still runs, so a caller chaining pushes continues.
            if (_destroyed || pushDirection == Vector2Int.zero)
            {
                callback?.Invoke();
                return;
            }

            if (noPushDelay)
            {
                StartPush(pushDirection, callback);
            }
            else
            {
                StartCoroutine(PushNextFrame(pushDirection, callback));
            }
        }

        private IEnumerator PushNextFrame(Vector2Int pushDirection, Action callback)
        {
            // Keeps IsBusy true during the one-frame wait.
            _delayedMoves++;
            yield return null;
            _delayedMoves--;
            StartPush(pushDirection, callback);
        }

        private void StartPush(Vector2Int pushDirection, Action callback)
        {
            // Created on first push; it needs the battle ground and mover that Init sets.
            _pushBehaviour ??= new PushBehaviour(_moveTransform, _battleGround,
                new PushMover(_battleManager, _moveTransform), _mover);

            Vector2 distance = _pushBehaviour.CalculatePushDistance(pushDirection);
            var changeOnPush = GetComponentsInChildren<IChangeOnPush>();
            foreach (var change in changeOnPush)
            {
                change.OnWillPush(distance);
                change.OnPush();
            }

            // Once the push ends, the cells are rebuilt at the final position before the caller's
            // callback.
            Action done = () =>
            {
                OnChangePosition();
                callback?.Invoke();
            };

            // If the push behaviour does not handle the push, the fallback claims the shifted
            // cells and moves exactly one pushDirection.
            if (!_pushBehaviour.OnPush(pushDirection, AddToBattleGround, done))
            {
                AddToBattleGround(pushDirection);
                _mover.MoveTo((Vector2)_moveTransform.position + pushDirection, done);
            }
        }

        #endregion

        #region Inner

        private void StartMove(Vector2 vector, Action onFinish, bool spendAll, float speed, float delay)
        {
            _moveMade = true;
            _moved = true;
            _stepsInTurn++;
            // Example: at (2,5) with vector (0,-1) the target is (2,4), then snapped to the grid.
            Vector2 target = (Vector2)_moveTransform.position + vector;
            if (_battleGround != null)
            {
                target = _battleGround.Snap(target);
            }

            // Destination cells are claimed before NotifyWaiting, so waiters re-checking their way
            // already see this unit's new cells.
            AddToBattleGround(vector);
            NotifyWaiting(true);
            _behaviour.SpendMove(spendAll);
            _onMoveStart?.Invoke();

            if (delay > 0f)
            {
                StartCoroutine(MoveAfter(delay, target, onFinish, speed));
            }
            else
            {
                _mover.MoveTo(target, () => OnMoveFinish(onFinish), speed);
            }
        }

        /// <summary>
        /// If the unit is destroyed during the delay, it neither moves nor calls onFinish.
        /// </summary>
        private IEnumerator MoveAfter(float delay, Vector2 target, Action onFinish, float speed)
        {
            _delayedMoves++;
            yield return new WaitForSeconds(delay);
            _delayedMoves--;
            if (!_destroyed)
            {
                _mover.MoveTo(target, () => OnMoveFinish(onFinish), speed);
            }
        }

        private void OnMoveFinish(Action onFinish)
        {
            OnChangePosition();
            _behaviour.OnMoveDone();
            _onMoveFinish?.Invoke();
            onFinish?.Invoke();

            // Chains the next step. With _movesInTurn 2, the first finish has _stepsInTurn 1 < 2
            // and moves again, while the second has 2 < 2 and stops. IsGone is checked because the
            // callbacks above may have killed the unit.
            if (!IsGone && _behaviour.MovesRemain > 0 && _stepsInTurn < _movesInTurn)
            {
                _behaviour.MakeMove();
            }
        }

        private void Attack(Vector2 direction, Action onAttack)
        {
            if (IsGone)
            {
                return;
            }

            if (_attacker != null)
            {
                _attacker.Attack(direction, onAttack);
            }
            else
            {
                // Without an attacker, the callback still runs so the caller's flow continues.
                onAttack?.Invoke();
            }
        }

        private void NotifyWaiting(bool moved)
        {
            if (_waiting.Count == 0)
            {
                return;
            }

            // Copied and cleared before notifying, since OnConnectionMove can start moves that
            // re-enter this list; each waiter hears once.
            var waiting = _waiting.ToArray();
            _waiting.Clear();
            foreach (var engine in waiting)
            {
                engine.OnConnectionMove(moved);
            }
        }

        #endregion
    }
}
