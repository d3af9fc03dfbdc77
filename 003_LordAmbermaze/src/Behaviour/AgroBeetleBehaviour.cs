/*
 * Runs an aggressive beetle enemy on a turn-based grid that readies attacks along a straight row
 * or column toward the player. Each turn MakeMove either fires an attack readied the turn before,
 * or recomputes the path direction toward the player. It readies an attack when the player's next
 * cell is in a clear straight line, or when an attackable slot lies two cells ahead. Failing that,
 * it moves, connects, reacts to an obstacle or spends the move. Readying exposes a weak side,
 * plays the prepare animation and paints the attack lane red under the instance ID, and the push
 * callbacks redraw that lane shifted by the push vector.
 */
using System.Collections.Generic;
using System.Linq;
using AI.A_Star;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.InteractableSlots;
using LordAmbermaze.Vulnerability;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class AgroBeetleBehaviour : CommonAgroBehaviour, IHaveOnDeathEvent, IChangeOnPush
    {
        /// <summary>
        /// Cells painted red for the readied attack, rebuilt by CalcHighlightCells each time the
        /// lane is drawn.
        /// </summary>
        private ICollection<Vector2> _highlighCells = new List<Vector2>();

        private IBattleGround _battleGround;
        private AInteractableSlots _interactableSlots;
        private Vector2 _attackDirection;
        /// <summary>
        /// Set by PrepareAttack and cleared by Attack; while true, the next MakeMove attacks
        /// instead of pathing.
        /// </summary>
        private bool _attackerPrepared;
        /// <summary>
        /// Once set by OnDeathEvent, PrepareAttack no longer paints the lane.
        /// </summary>
        private bool _dead;
        /// <summary>
        /// Set by OnPush and reset at the start of each MakeMove; it stops OnWillUnpush from
        /// restoring the unshifted lane once a push is confirmed.
        /// </summary>
        private bool _willBePushed;

        /// <summary>
        /// Slot types that block the line in CouldAttack and end the red lane in
        /// CalcHighlightCells.
        /// </summary>
        protected SlotType[] obstacles = new []
        {
            SlotType.Obstacle,
            SlotType.DestructibleObject,
            SlotType.Enemy,
            SlotType.Wall,
        };

        private ChangeableVulnerabilitySide vulnerability;
        private Transform _moveTransform;
        private IBattleManager _battleManager;

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            vulnerability = moveTransform.GetComponentInChildren<ChangeableVulnerabilitySide>();
            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();
            _interactableSlots = tileChecker.InteractableSlots;
            _battleManager = moveTransform.GetComponentInParent<IBattleManager>();
            _moveTransform = moveTransform;
        }

        public override void MakeMove()
        {
            if (MovesRemain < 1)
                return;
            // A push confirmed in an earlier turn no longer applies once a new turn starts.
            _willBePushed = false;

            // An attack readied last turn is aimed along the stored direction and fired without
            // recomputing the path.
            if (_attackerPrepared)
            {
                _tileChecker.UpdateChecker(_attackDirection);
                Attack();
                return;
            }

            RecalcMoveDirection();
            var direction = MoveVector.Direction();
            _animManager.Turn(direction);
            _tileChecker.UpdateChecker(direction);

            // A clear straight line to the player's next cell is tested before the reach two cells
            // ahead.
            if (CouldAttack())
            {
                PrepareAttack();
                return;
            }
            
            if (CouldLongAttack())
            {
                PrepareAttack();
                return;
            }

            if (_tileChecker.CouldMove())
            {
                Rotate(direction);
                // Moving drops the weak side that PrepareAttack exposed.
                vulnerability.WeakSide = Vector2.zero;
                Move();
                return;
            }

            if (_tileChecker.ShouldConnect())
            {
                Connect();
                return;
            }

            if (HaveMaxMoves())
            {
                MetObstacle();
                return;
            }
            
            // No move, connection or obstacle reaction applies, so the turn is only spent.
            _characterEngine.SpendMove(true);
        }

        /// <summary>
        /// Only activation matters: if the player is already lined up, the attack is readied at
        /// once so the lane shows before the first turn.
        /// </summary>
        public override void OnChangeState(bool active)
        {
            if (!active)
                return;
            TryPrepare();
        }

        private void TryPrepare()
        {
            RecalcMoveDirection();
            var direction = MoveVector.Direction();
            _animManager.Turn(direction);
            _tileChecker.UpdateChecker(direction);

            if (CouldAttack())
            {
                PrepareAttack();
                return;
            }
            
            if (CouldLongAttack())
            {
                PrepareAttack();
                return;
            }
        }

        /// <summary>
        /// The flag is cleared first so the next turn paths again; ClearCells is handed to the
        /// engine as the callback that removes the lane.
        /// </summary>
        protected override void Attack()
        {
            _attackerPrepared = false;
            if (_tileChecker.CouldMove())
            {
                _characterEngine.PrepareAttack(ClearCells);
                return;
            }
            _characterEngine.PrepareAttack(ClearCells);
        }

        /// <summary>
        /// Uses the player's next position; offsets with both components nonzero are diagonal and
        /// rejected. Example: from (2,2) with the player heading to (2,5), delta is (0,3), count 3,
        /// direction (0,1), and cells (2,3) and (2,4) must hold no obstacle slot; the player's own
        /// cell is not tested.
        /// </summary>
        public bool CouldAttack()
        {
            var delta = _battleGround.PlayerNextPos - (Vector2) _moveTransform.position;
            if (Mathf.Abs(delta.x) > 0f && Mathf.Abs(delta.y) > 0f)
                return false;

            var count = Mathf.Abs(delta.x == 0 ? delta.y : delta.x);
            var direction = delta / count;
            for (int i = 1; i < count; i++)
            {
                if (!IsEmpty((Vector2) _moveTransform.position + direction * i))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Same straight-line test as CouldAttack, but returns the unit step toward the player, or
        /// zero when the player is off both the row and the column.
        /// </summary>
        Vector2 GetAttackDirection()
        {
            var delta = _battleGround.PlayerNextPos - (Vector2) _moveTransform.position;
            if (Mathf.Abs(delta.x) > 0f && Mathf.Abs(delta.y) > 0f)
                return Vector2.zero;

            var count = Mathf.Abs(delta.x == 0 ? delta.y : delta.x);
            var direction = delta / count;
            return direction;
        }

        /// <summary>
        /// A cell counts as empty unless its slot type is listed in obstacles.
        /// </summary>
        bool IsEmpty(Vector2 pos)
        {
            var data = _battleManager.BattleGround.GetTileData(pos);
            return !obstacles.Contains(data.slotType);
        }

        /// <summary>
        /// Looks two cells ahead along the path direction, and only when the first step is free.
        /// </summary>
        public bool CouldLongAttack()
        {
            var direction = MoveVector.Direction();
            var moveDirection = direction * 2;
            return _tileChecker.CouldMove() && CouldAttack(moveDirection);
        }

        void Rotate(Vector2 direction)
        {
            _animManager.Rotate(direction);
        }

        /// <summary>
        /// The beetle turns to face opposite the attack direction while its weak side is set to
        /// that direction.
        /// </summary>
        void PrepareAttack()
        {
            _attackDirection = GetAttackDirection();
            Rotate(-_attackDirection);
            vulnerability.WeakSide = _attackDirection;
            _animManager.Play(AnimTypes.prepare);
            if(!_dead)
                HighlightCells(Vector2.zero);
            _attackerPrepared = true;
        }

        Vector2 GetAttackPos(Vector2 delta)
        {
            return (Vector2) _moveTransform.position + delta;
        }

        /// <summary>
        /// Asks the battleground what sits at the offset cell and whether the interactable slots
        /// treat it as attackable.
        /// </summary>
        bool CouldAttack(Vector2 delta)
        {
            var pos = GetAttackPos(delta);
            var slot = _battleGround.CheckNextMovePos(pos);
            return _interactableSlots.HaveAttackableSlot(slot);
        }

        private void RecalcMoveDirection()
        {
            _moveDirection = _aIManager.GetMoveDirectionToPlayer(_moveTransform.position,
                _obstacleSlots, PathType.Manual);
        }

        /// <summary>
        /// Death stops further lane painting and removes the current lane.
        /// </summary>
        public void OnDeathEvent()
        {
            _dead = true;
            ClearCells();
        }

        private void HighlightCells(Vector2 delta)
        {
            CalcHighlightCells(GetAttackDirection(), delta);
            CellHighlightManager.Instance.SetCellsColor(
                GetInstanceID(),
                _highlighCells,
                CellHighlightType.Red
            );
        }

        /// <summary>
        /// Steps from the current position along direction and collects cells until an obstacle
        /// slot; at most 18 cells, since i == 19 breaks before adding. Obstacles are tested on the
        /// unshifted cell, but each stored cell is moved by delta: from (0,0) with direction (1,0)
        /// and delta (0,1) it stores (1,1), (2,1) and so on.
        /// </summary>
        protected void CalcHighlightCells(Vector2 direction, Vector2 delta)
        {
            _highlighCells.Clear();
            var currentPos = (Vector2) transform.position;
            for (int i = 1; i < 20; i++)
            {
                currentPos += direction;
                var data = _battleManager.BattleGround.GetTileData(currentPos);
                if (obstacles.Contains(data.slotType) || i == 19)
                    break;
                
                _highlighCells.Add(currentPos + delta);
            }
        }

        /// <summary>
        /// Removes under the same instance ID key that HighlightCells painted with.
        /// </summary>
        public void ClearCells()
        {
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        /// <summary>
        /// Before a push lands, a readied lane is redrawn where it will sit after the push.
        /// </summary>
        public void OnWillPush(Vector2 pushVector)
        {
            if (!_attackerPrepared)
                return;
            ClearCells();
            HighlightCells(pushVector);
        }

        public void OnPush()
        {
            _willBePushed = true;
        }

        /// <summary>
        /// A cancelled push restores the unshifted lane, unless OnPush has already confirmed the
        /// push this turn.
        /// </summary>
        public void OnWillUnpush()
        {
            if(!_attackerPrepared || _willBePushed)
                return;
            ClearCells();
            HighlightCells(Vector2.zero);
        }
    }
}
