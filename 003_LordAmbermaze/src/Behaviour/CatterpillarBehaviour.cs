/*
 * Controls a caterpillar monster that moves toward its target and attacks in one of two shapes: a
 * forward fan of three cells or all eight neighbouring cells. Each attack is telegraphed one turn
 * ahead. A prepare step sets a flag and paints the target cells red, and the next MakeMove carries
 * out the strike through the character engine with the matching attacker. A behaviour condition
 * component switches the monster between active and inactive, and gaining activity starts an
 * around-attack preparation. Push callbacks redraw the warning cells shifted by the push vector so
 * they stay under the monster's expected position.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.Damage;
using LordAmbermaze.InteractableSlots;
using LordAmbermaze.Monsters;
using WELSANIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class CatterpillarBehaviour : MoveAttackBehaviour, IHaveOnDeathEvent, IChangeOnPush
    {
        [SerializeField] private GameObject aroundAttackerObj, forwardAttackerObj;

        /// <summary>
        /// Resolved in Init from the serialized objects and swapped into the character engine just
        /// before each strike.
        /// </summary>
        private IAttacker aroundAttacker, forwardAttacker;
        private IBattleGround _battleGround;
        private CharacterEngine characterEngine;
        AInteractableSlots _interactableSlots;

        private Vector2 _attackDirection;
        private bool _attackerPrepared;
        private bool _attackerAroundPrepared;
        /// <summary>
        /// Set by OnPush and cleared at the start of each MakeMove; while set, OnWillUnpush leaves
        /// the shifted highlights in place.
        /// </summary>
        private bool _willBePushed;
        private bool _dead;
        private bool _needAroundAttack;

        /// <summary>
        /// Remembers the previous condition state so that only transitions, not repeated events,
        /// trigger changes.
        /// </summary>
        protected bool _lastActive;
        protected IBehaviourCondition _iBehaviourCondition;

        Monster _monster;

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);

            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();
            _interactableSlots = tileChecker.InteractableSlots;
            _iBehaviourCondition = GetComponent<IBehaviourCondition>();
            _iBehaviourCondition.Init(moveTransform);
            // The monster component is looked up in the children first, and a parent is searched
            // only if none is found there.
            _monster = moveTransform.GetComponentInChildren<Monster>() ?? moveTransform.GetComponentInParent<Monster>();

            aroundAttacker = aroundAttackerObj.GetComponent<IAttacker>();
            forwardAttacker = forwardAttackerObj.GetComponent<IAttacker>();

            // The forward attacker is the default until an around attack swaps it.
            _characterEngine.ChangeAttacker(forwardAttacker);

            _iBehaviourCondition.OnChangeState += OnChangeState;
            // The current state is applied once here, because the event handler acts only on later
            // changes.
            OnChangeState(_iBehaviourCondition.Active);
        }

        protected void OnChangeState(DamageDetails damageDetails)
        {
            var newActive = _iBehaviourCondition.Active;

            if (newActive && !_lastActive)
            {
                // Returning here also skips updating _lastActive, so a later event can still treat
                // this as a fresh activation.
                if (_monster.WillBeKilled)
                    return;
                
                OnChangeState(true);      // Call MoveAttackBehaviour(Base) OnChange
                // Each activation starts an around-attack warning, unless a forward attack is
                // already possible (see PrepareAroundAttack).
                PrepareAroundAttack();
            }
            else if (!newActive && _lastActive)
            {
                OnChangeState(false);      // Call MoveAttackBehaviour(Base) OnChange
            }

            _lastActive = newActive;
        }


        #region MonoBehaviour
        private void OnDisable()
        {
            // Disabling the object removes its warning cells so no stale red cells remain on the
            // board.
            ClearCells();
        }
        #endregion

        public void OnDeathEvent()
        {
            _dead = true;
            ClearCells();
        }

        public void ClearCells()
        {
            // Highlights are keyed by this component's instance ID, so only this monster's cells
            // are removed.
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
            CellHighlightManager.Instance.RemoveCellsColor(GetInstanceID());
        }

        #region FSM

        private void PrepareAroundAttack()
        {
            // The prepare animation plays even when the preparation itself is skipped below.
            _animManager.Play(AnimTypes.prepare);

            // A possible forward attack takes precedence over an around attack, and dead monsters
            // set no flag.
            if (_dead || CouldAttack())
                return;
            
            // AroundAttack
            ClearCells();
            HighlightAroundCells(Vector2.zero);
            _attackerAroundPrepared = true;
        }

        private void PrepareAttack()
        {
            // The facing is saved so the strike next turn uses this direction even if MoveVector
            // changes meanwhile.
            _attackDirection = MoveVector.Direction();
            _animManager.SetDirection(_attackDirection);
            _animManager.Play(AnimTypes.prepare);


            if (!_dead)
            {
                HighlightCells(_attackDirection, Vector2.zero);
            }

            // The flag is set even when dead; only the highlight is skipped.
            _attackerPrepared = true;
        }

        /// <summary>
        /// The onAttack argument is not used; ClearCells is passed to the engine's PrepareAttack
        /// instead.
        /// </summary>
        protected override void Attack(Action onAttack = null)
        {
            _characterEngine.ChangeAttacker(forwardAttacker);
            _characterEngine.PrepareAttack(ClearCells, true);
        }
        #endregion

        public override void MakeMove()
        {
            if (MovesRemain < 1)
                return;
            _willBePushed = false;

            // The threshold 1.6 includes diagonal neighbours (about 1.41 away) but excludes cells
            // two steps away (2.0).
            var d = Vector2.Distance(_battleGround.PlayerNextPos, transform.position);
            // Branch order sets priority: a prepared forward strike, then starting an around
            // warning, then a prepared around strike, then normal movement.
            if (_attackerPrepared)
            {
                _attackerPrepared = false;
                // The tile checker is pointed back at the stored attack direction before striking.
                _tileChecker.UpdateChecker(_attackDirection);
                Attack();
            }
            else if (_active && d < 1.6f
                && !CouldAttack()
                && !_attackerAroundPrepared)
            {
                PrepareAroundAttack();
            }
            else if (_attackerAroundPrepared)
            {
                // Both flags are cleared so a pending forward preparation is discarded by the
                // around strike.
                _attackerAroundPrepared = false;
                _attackerPrepared = false;
                _tileChecker.UpdateChecker(_attackDirection);
                AroundAttack();
            }
            else
            {
                // With nothing prepared, the monster re-aims, then tries, in order, to prepare an
                // attack, move, connect, handle an obstacle, or give up its moves.
                _moveBehaviour.RecalcMoveDirection();
                var v = MoveVector.Direction();
                _animManager.Turn(v);
                _tileChecker.UpdateChecker(v);

                if (CouldAttack())
                {
                    PrepareAttack();
                }
                else if (_tileChecker.CouldMove())
                {
                    // TryPrepare runs after the move finishes, so an attack can be telegraphed
                    // from the new cell in the same turn.
                    Move(TryPrepare);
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
                    // With no option left, all remaining moves are forfeited so the turn ends.
                    _characterEngine.SpendMove(true);
                }
            }
        }

        private void AroundAttack()
        {
            ClearCells();

            _characterEngine.ChangeAttacker(aroundAttacker);
            _characterEngine.PrepareAttack(ClearCells, true);
        }

        protected void Move(Action onMoveFinishCallback = null)
        {
            _animManager.Play(AnimTypes.move);
            _characterEngine.Move(onMoveFinishCallback);
        }

        private void TryPrepare()
        {
            _moveBehaviour.RecalcMoveDirection();
            var v = MoveVector.Direction();
            _animManager.Turn(v);
            _tileChecker.UpdateChecker(v);

            if (CouldAttack())
            {
                PrepareAttack();
            }
        }

        /// <summary>
        /// True when any of the three fan cells for the current facing holds an attackable slot; a
        /// facing missing from attackDict, such as zero, gives false.
        /// </summary>
        protected override bool CouldAttack()
        {
            var direction = MoveVector.Direction();
            return attackDict.TryGetValue(direction.ToInt2(), out var a)
                && a.Any(CouldAttack);
        }

        private bool CouldAttack(Vector2 delta)
        {
            var pos = GetAttackPos(delta);
            var slot = _battleGround.CheckNextMovePos(pos);
            return _interactableSlots.HaveAttackableSlot(slot);
        }

        /// <summary>
        /// Converts a relative offset into the world cell next to the character.
        /// </summary>
        private Vector2 GetAttackPos(Vector2 delta) => ((Vector2)_characterTransform.position) + delta;

        #region Attack Highlight

        /// <summary>
        /// For each facing, the cell straight ahead and its two diagonals. Facing right from (2,3),
        /// for example, covers (3,3), (3,4) and (3,2).
        /// </summary>
        Dictionary<Vector2Int, Vector2[]> attackDict = new Dictionary<Vector2Int, Vector2[]>()
        {
            { Vector2Int.down,  new [] { Vector2.down,         Vector2.down + Vector2.left,     Vector2.down + Vector2.right  } },
            { Vector2Int.up,    new [] { Vector2.up,           Vector2.up + Vector2.left,       Vector2.up + Vector2.right    } },
            { Vector2Int.left,  new [] { Vector2.left,         Vector2.left + Vector2.up,       Vector2.left + Vector2.down   } },
            { Vector2Int.right, new [] { Vector2.right,        Vector2.right + Vector2.up,      Vector2.right + Vector2.down  } }
        };

        /// <summary>
        /// All eight neighbouring offsets used by the around attack.
        /// </summary>
        private Vector2Int[] aroundArr = new[] { Vector2Int.up,
            Vector2Int.down,
            Vector2Int.left,
            Vector2Int.right,
            Vector2Int.right + Vector2Int.up,
            Vector2Int.right + Vector2Int.down,
            Vector2Int.left + Vector2Int.up,
            Vector2Int.left + Vector2Int.down };

        protected void HighlightAroundCells(Vector2 pushVector)
        {
            // pushVector shifts every cell, so the warning can show where the monster will stand
            // after a push; Vector2.zero marks the current cells.
            var a = aroundArr.Select(direction => (Vector2)_characterTransform.position + (Vector2)direction + pushVector);
            CellHighlightManager.Instance.SetCellsColor(GetInstanceID(), a, CellHighlightType.Red);
        }

        protected void HighlightCells(Vector2 v, Vector2 pushVector)
        {
            // Only the four directions in attackDict draw anything; other vectors leave the board
            // unchanged.
            if (attackDict.TryGetValue(v.ToInt2(), out var a))
            {
                CellHighlightManager.Instance.SetCellsColor(GetInstanceID(), a.Select(direction =>
                    (Vector2)_characterTransform.position + direction + pushVector),
                    CellHighlightType.Red);
            }
        }

        #endregion

        #region IChangeOnPush

        public void OnWillPush(Vector2 pushVector)
        {
            // When both attacks are prepared, the ClearCells below wipes this around highlight and
            // leaves only the shifted forward fan.
            if (_attackerAroundPrepared)
            {
                ClearCells();
                HighlightAroundCells(pushVector);
            }

            if (!_attackerPrepared)
                return;

            ClearCells();
            var v = MoveVector.Direction();
            HighlightCells(v, pushVector);
        }

        /// <summary>
        /// Marks the push as committed, so OnWillUnpush keeps the shifted highlight.
        /// </summary>
        public void OnPush() => _willBePushed = true;


        public void OnWillUnpush()
        {
            // A cancelled push preview restores the unshifted warning cells, unless OnPush already
            // confirmed the push.
            if (_attackerAroundPrepared && !_willBePushed)
            {
                ClearCells();
                HighlightAroundCells(Vector2.zero);
            }

            if (!_attackerPrepared || _willBePushed)
                return;
            ClearCells();
            var v = MoveVector.Direction();
            HighlightCells(v, Vector2.zero);
        }
        #endregion
    }
}
