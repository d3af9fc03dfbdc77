/*
 * Drives an enemy that alternates moving and attacking on a set rhythm, and teleports away when
 * the player comes within three cells. MakeMove first carries out a teleport queued on the
 * previous turn; otherwise it counts a waiting turn with a move attempt, or it attacks and
 * restarts the count. Movement follows the move behaviour's direction through the tile checker,
 * while a teleport overrides MoveVector with a jump offset until the jump completes.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.AI;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class BlueArcherBehavour : MonoBehaviour, IBehaviour
    {
        /// <summary>
        /// Starting value of the wait counter, which sets where in the move and attack cycle this
        /// archer begins.
        /// </summary>
        [SerializeField]
        private int phase = 0;
        [SerializeField]
        private int _waitTurns = 1;
        [SerializeField]
        private EMoveDirection _direction;
        
        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        private int _waitedTurns;
        private int _maxMoves;
        /// <summary>
        /// A pending teleport offset takes precedence over the move behaviour's direction.
        /// </summary>
        public Vector2 MoveVector => JumpVector == Vector2.zero ? _moveBehaviour.GetMoveVector() : JumpVector;
        private Vector2 JumpVector = Vector2.zero;
        public int MovesRemain { get; private set; }
        /// <summary>
        /// Cell types a teleport destination must avoid.
        /// </summary>
        private SlotType[] obstaclesSlots = new SlotType[] {SlotType.Enemy, SlotType.Player, SlotType.Wall, SlotType.DestructibleObject, SlotType.Obstacle, SlotType.Half, SlotType.Entrance};
        
        private AIManager _aiManager;
        


        private ObstaclesDetector _obstaclesDetector;
        
        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _characterEngine = characterEngine;
            _waitedTurns = phase;
            // Taken from MovesRemain during Init; HaveMaxMoves compares against it.
            _maxMoves = MovesRemain;
            _moveBehaviour = GetComponent<IMoveBehaviour>();
            _moveBehaviour.Init(moveTransform, tileChecker.GetObstacleSlots());
            _tileChecker = tileChecker;
            _obstaclesDetector = GetComponent<ObstaclesDetector>();
            _aiManager = GetComponentInParent<AIManager>();
        }

        private bool needTeleport = false;
        
        private void TryMove()
        {
            _moveBehaviour.RecalcMoveDirection();
            var direction = MoveVector.Direction();
            // Euclidean distance to the player's next cell, so a diagonal offset of (2,2), about
            // 2.83, also counts as close; Approximately lets exactly 3 count despite float error.
            var dist = Vector2.Distance(LordAmbermaze.Player.State.GameMaster.BattleGround.PlayerNextPos, transform.position);
            if (dist < 3 || Mathf.Approximately(dist, 3))
            {
                // The teleport is only queued here: this turn's moves are spent, and the next
                // MakeMove performs the teleport.
                needTeleport = true;
                SkipTurn();
            }
            else
            {
                _tileChecker.UpdateChecker(direction);
                // Tile checker outcomes are tried in order: move, connect, stop at an obstacle
                // only while the move count is at its maximum, and otherwise give up the remaining
                // moves.
                if (_tileChecker.CouldMove())
                {
                    Move();
                }
                else if (_tileChecker.ShouldConnect())
                {
                    Connect();
                }
                else if (HaveMaxMoves())
                {
                    MetObstacle();
                }
                else
                {
                    _characterEngine.SpendMove(true);
                }
            }
        }
        
        public virtual void OnMoveDone()
        {
            _moveBehaviour.OnMoveDone();
        }
        
        public virtual void MakeMove()
        {
            if (needTeleport)
            {
                // A queued teleport uses the turn without changing the wait counter.
                needTeleport = false;
                TeleportRandom();
            }
            else if (_waitedTurns < _waitTurns)
            {
                _waitedTurns += 1;
                TryMove();
            }
            else
            {
                _waitedTurns = 0;
                Attack();
            }
        }

        private void TeleportRandom()
        {
            RecalcTeleportDirection();
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.lighting, transform.position);
            // The completion callback clears JumpVector, so MoveVector goes back to the move
            // behaviour.
            _characterEngine.Jump(() => JumpVector = Vector2.zero, false, 0);
        }
        
        private void RecalcTeleportDirection()
        {
            var position = ((Vector2)transform.localPosition).ToVector2Int();
            var newPosition = _aiManager.GetEmptyTeleportPosition(position, obstaclesSlots);
            // Offset from the current local cell to the destination; if both are the same,
            // JumpVector stays zero and MoveVector falls back to the move behaviour.
            JumpVector = newPosition - position;
            _tileChecker.UpdateChecker(MoveVector);
        }

        protected bool HaveMaxMoves()
        {
            return MovesRemain == _maxMoves;
        }

        protected void MetObstacle()
        {
            _characterEngine.MetObstacle();
        }
        
        protected virtual void Connect()
        {
            _characterEngine.TryConnect();
        }

        protected virtual void Attack()
        {
            _characterEngine.PrepareAttack(null, true);
        }
        
        protected void Move()
        {
            _characterEngine.Move(null, false);
        }

        public bool Wait() 
        {
            return false;
        }
        
        public void SpendMove(bool all = false)
        {
        }



        public void RefreshMoveSteps()
        {
        }

        public void OnChangeState(bool active)
        {
        }

        private void SkipTurn()
        {
            // Gives up every remaining move for this turn.
            _characterEngine.SpendMove(true);
        }
    }
}
