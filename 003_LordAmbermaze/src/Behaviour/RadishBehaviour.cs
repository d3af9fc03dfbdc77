/*
 * Drives a grid enemy that spends turns telegraphing and then acts. MakeMove counts preparation
 * turns in currentPreparation, and once preparationTime is reached it attacks if the tile checker
 * allows it, otherwise it moves or connects. While it is prepared it paints red warning cells
 * through CellHighlightManager under its instance ID, and moves, attacks, state changes, death and
 * destroy clear them. The push callbacks redraw that warning shifted by the push vector and
 * restore it if the push is withdrawn. A second counter, currentAttackTry, lets attacks fire only
 * on some attempts when delayBetweenAttacks is positive.
 */
using JetBrains.Annotations;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.CellHighlight;
using UnityEngine;


namespace LordAmbermaze.Behaviour {

    public class RadishBehaviour : MoveAttackBehaviour, IHaveOnDeathEvent, IChangeOnPush
    {
        /// <summary>
        /// Set by Prepare and cleared when the action turn starts; the push callbacks only redraw
        /// while it is set.
        /// </summary>
        [SerializeField] private bool _prepared;
        /// <summary>
        /// Set by OnPush so OnWillUnpush keeps the shifted warning; reset at the start of every
        /// MakeMove.
        /// </summary>
        [SerializeField] private bool _willBePushed;
        [SerializeField] private int preparationTime = 1;
        private int currentPreparation; 
        [SerializeField] private int delayBetweenAttacks;
        /// <summary>
        /// Counts skipped attack attempts; only CheckAttack changes it, while CouldAttack and
        /// HighlightCells just read it.
        /// </summary>
        private int currentAttackTry;
        [SerializeField] protected Vector2[] _attackCells;


        /// <summary>
        /// Advances the counter and reports whether this attempt fires. With delayBetweenAttacks 2
        /// the calls return false (0→1), false (1→2), then true and reset to 0, so one attempt in
        /// three fires; with 0 every call fires.
        /// </summary>
        private bool CheckAttack()
        {
            if (delayBetweenAttacks > 0 && currentAttackTry < delayBetweenAttacks)
            {
                currentAttackTry++;
                return false;
            }
            currentAttackTry = 0;
            return true;
        }
        
        /// <summary>
        /// Same test as CheckAttack but leaves the counter alone, so animations can ask without
        /// using up an attempt.
        /// </summary>
        private bool CouldAttack()
        {
            return !(delayBetweenAttacks > 0 && currentAttackTry < delayBetweenAttacks);
        }

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            _moveBehaviour.RecalcMoveDirection();
            Vector2 direction = MoveVector.Direction();
            _animManager.Turn(direction);

            // Each finished move uses up one attempt, and an urgent attack happens only on the
            // attempts the counter lets through.
            characterEngine.SubscribeOnMoveFinish(() =>
            {
                if (CheckAttack())
                {
                    _characterEngine.UrgentAttack();
                }
            });

            characterEngine.SubscribeOnMoveStart(() =>
            {
                if (CouldAttack()) _animManager.Play(AnimTypes.move);
            });
            
            // Restores the prepare pose for an instance that starts out already prepared.
            if (_prepared) _animManager.Play(AnimTypes.prepare);
        }
        

        public override void MakeMove()
        {
            if (MovesRemain < 1) return;
            _willBePushed = false;
            _moveBehaviour.RecalcMoveDirection();
            Vector2 direction = MoveVector.Direction();
            _tileChecker.UpdateChecker(direction);
            // With preparationTime 1, the first turn finds currentPreparation 0, prepares and
            // counts to 1, and the second turn meets 1 >= 1, resets both fields and acts. With
            // preparationTime 2 the middle turn falls to the last branch, which only refreshes the
            // warning and waits.
            if (_prepared && currentPreparation >= preparationTime)
            {
                _prepared = false;
                currentPreparation = 0;
                if (_tileChecker.CouldAttack())
                {
                    Attack();
                }
                else
                {
                    TryMove();
                }
            }
            else if (currentPreparation == 0)
            {
                Prepare();
                currentPreparation++;
            }
            else
            {
                OnMoveFinish();
                _characterEngine.Wait();
                currentPreparation++;
            }
        }

        /// <summary>
        /// Moves if the tile ahead is free, otherwise connects if the checker asks for it; if
        /// neither holds, nothing more happens this turn.
        /// </summary>
        private void TryMove()
        {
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
        /// Returns true when a move or connection starts and false when it falls back to Attack.
        /// The direction is read again after _moveBehaviour.Wait so that the checker tests the
        /// direction the move behaviour now reports.
        /// </summary>
        public override bool Wait()
        {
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
        
        /// <summary>
        /// Plays the move animation even when the counter blocks the attack, and clears the warning
        /// in both cases.
        /// </summary>
        protected override void Attack(System.Action onAttack = null)
        {
            _animManager.Play(AnimTypes.move);
            if(CouldAttack()) _characterEngine.PrepareAttack(onAttack, true);
            ClearCells();
        }

        /// <summary>
        /// With an obstacle ahead, the stored direction and the facing are both reversed before the
        /// warning is drawn, so the warning points the new way.
        /// </summary>
        private void Prepare()
        {
            if (_tileChecker.HaveObstacle())
            {
                Vector2 turnDirection = MoveVector.Direction() * -1;
                _moveBehaviour.SetDirection(turnDirection);
                _animManager.Turn(turnDirection);
            }

            if(CouldAttack()) _animManager.Play(AnimTypes.prepare);
            _prepared = true;
            OnMoveFinish();
            _characterEngine.Wait();
        }


        protected override void Move()
        {
            ClearCells();
            _characterEngine.Move(null, false);
        }

        /// <summary>
        /// Recalculates the direction first so the red cells match where the next action will aim.
        /// </summary>
        protected void OnMoveFinish()
        {
            ClearCells();
            _moveBehaviour.RecalcMoveDirection();

            HighlightCells(Vector2.zero);
        }


        /// <summary>
        /// Each configured attack cell is offset by the character position, the facing direction
        /// and delta, and the cell straight ahead is added last. At (3,4) facing (1,0), with attack
        /// cell (0,1) and zero delta, this gives (4,5) and then (4,4).
        /// </summary>
        private Vector2[] GetHelightCells(Vector2 delta)
        {
            Vector2 direction = MoveVector.Direction();
            Vector2[] parentArray = new Vector2[] { (Vector2)_characterTransform.position + direction + delta};
            return _attackCells.Select(attackCell => attackCell + delta + direction + (Vector2)_characterTransform.position).Concat(parentArray).ToArray();
        }

        /// <summary>
        /// Draws nothing while attempts are still being skipped, so an attack that will not fire
        /// shows no warning.
        /// </summary>
        private void HighlightCells(Vector2 delta)
        {
            if (delayBetweenAttacks > 0 && currentAttackTry < delayBetweenAttacks)
            {
                return;
            }
            SingletonOne<CellHighlightManager>.Instance.SetCellsColor(GetInstanceID(), GetHelightCells(delta), CellHighlightType.Red);
        }

        public override void OnChangeState(bool active)
        {
            base.OnChangeState(active);
            ClearCells();
        }

        public void OnDeathEvent()
        {
            ClearCells();
        }

        public void ClearCells()
        {
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(GetInstanceID());
        }

        private void OnDestroy()
        {
            ClearCells();
        }

        /// <summary>
        /// While prepared, moves the warning by the coming push vector.
        /// </summary>
        public void OnWillPush(Vector2 pushVector)
        {
            if (!_prepared) return;
            ClearCells();
            HighlightCells(pushVector);
        }

        public void OnPush()
        {
            _willBePushed = true;
        }

        /// <summary>
        /// Puts the unshifted warning back when a pending push is withdrawn, unless OnPush has
        /// already confirmed the push.
        /// </summary>
        public void OnWillUnpush()
        {
            if (_prepared && !_willBePushed)
            {
                ClearCells();
                HighlightCells(Vector2.zero);
            }
        }
    }
}
