/*
 * Runs a cactus enemy that never moves in MakeMove and alternates between readying and firing a
 * fixed area attack. MakeMove fires when an attack is readied, otherwise readies one and spends
 * the move, so turns alternate prepare and attack. Readying plays the prepare animation and paints
 * six cells red relative to the cactus, keyed by the instance ID. That highlight is removed after
 * the attack, on deactivation and on death.
 */
using System.Collections.Generic;
using System.Linq;
using AI.A_Star;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.InteractableSlots;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class AgroCactusBehaviour : CommonAgroBehaviour, IHaveOnDeathEvent
    {

        private IBattleGround _battleGround;
        private AInteractableSlots _interactableSlots;
        private Vector2 _attackDirection;
        private bool _attackerPrepared;
        private bool _agro;
        /// <summary>
        /// Offsets from the cactus, filled by the constructor with one row three cells below it, x
        /// from -2 to 3.
        /// </summary>
        List<Vector2> attackCells;

        public AgroCactusBehaviour()
        {
            List<Vector2> attack = new List<Vector2>();
            attack.Add(new Vector2(-2, -3));
            attack.Add(new Vector2(-1, -3));
            attack.Add(new Vector2(0, -3));
            attack.Add(new Vector2(1, -3));
            attack.Add(new Vector2(2, -3));
            attack.Add(new Vector2(3, -3));
            attackCells = attack;
        }

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();
            _interactableSlots = tileChecker.InteractableSlots;
        }

        public override void MakeMove()
        {
            if (MovesRemain < 1)
                return;

            // An attack readied last turn fires now; otherwise this turn readies it.
            if (_attackerPrepared)
            {
                _tileChecker.UpdateChecker(_attackDirection);
                Attack();
                return;
            }

            PrepareAttack();
            // Readying takes the whole turn.
            _characterEngine.SpendMove(true);
        }

        public override void OnChangeState(bool active)
        {
            if (active)
            {
                PrepareAttack();
                return;
            }

            // Deactivation drops a readied attack and its red cells, so reactivation starts over
            // by readying again.
            _attackerPrepared = false;
            CellHighlightManager.Instance.RemoveCellsColor(GetInstanceID());
        }

        protected override void Attack()
        {
            _attackerPrepared = false;
            // The flag is cleared first so the next MakeMove readies again; a lambda that removes
            // the red cells is handed to the engine.
            _characterEngine.PrepareAttack(() => CellHighlightManager.Instance.RemoveCellsColor(GetInstanceID()));
        }

        /// <summary>
        /// Always reports true, with no check of the player or the board.
        /// </summary>
        public bool CouldAttack()
        {

            return true;
        }

        private void PrepareAttack()
        {
            _animManager.Play(AnimTypes.prepare);
            _moveDirection = _attackDirection;
            // Offsets become world cells: a cactus at (5,5) paints (3,2) through (8,2).
            CellHighlightManager.Instance.SetCellsColor(
                GetInstanceID(),
                attackCells.Select(pos => pos + (Vector2) transform.position),
                CellHighlightType.Red
            );
            _attackerPrepared = true;
        }

        Vector2 GetAttackPos(Vector2 delta)
        {
            return (Vector2) _characterTransform.position + delta;
        }

        bool CouldAttack(Vector2 delta)
        {
            var pos = GetAttackPos(delta);
            var slot = _battleGround.CheckNextMovePos(pos);
            return _interactableSlots.HaveAttackableSlot(slot);
        }

        private void RecalcMoveDirection()
        {
            _moveDirection = _aIManager.GetMoveDirectionToPlayer(_characterTransform.position,
                _obstacleSlots, PathType.Manual);
        }

        public void OnDeathEvent()
        {
            CellHighlightManager.Instance.RemoveCellsColor(GetInstanceID());
        }
    }
}
