/*
 * Runs the same telegraph-then-act cycle as the radish enemy, with two additions. A created flag
 * makes the first MakeMove or Wait only draw the warning. Prepare also turns around when the cell
 * ahead holds a NeverMove component. MakeMove counts turns in currentPreparation and acts once
 * preparationTime is reached: it attacks if the tile checker allows it, otherwise it moves or
 * connects. Warnings are kept in CellHighlightManager under the instance ID and are cleared on
 * moves, attacks, state changes, death and destroy; the push callbacks redraw them shifted by the
 * push vector.
 */
using System;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.Misc;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Behaviour {

    public class SpiderBehaviourV2 : MoveAttackBehaviour, IHaveOnDeathEvent, IChangeOnPush
    {
        [SerializeField] private bool _prepared;
        [SerializeField] private bool _willBePushed;
        /// <summary>
        /// When set, the next MakeMove or Wait is spent drawing the warning, and the flag is
        /// cleared.
        /// </summary>
        [SerializeField] private bool created;
        [SerializeField] private int preparationTime = 1;
        [SerializeField] private int currentPreparation; 
        [SerializeField] private int delayBetweenAttacks;
        private int currentAttackTry;
        [SerializeField] protected Vector2[] _attackCells;


        /// <summary>
        /// Each call changes currentAttackTry. With delayBetweenAttacks 1 the calls go false (0→1),
        /// true (reset to 0), false, true. The move-finish callback and Attack both call it, so
        /// each of those calls uses up one attempt.
        /// </summary>
        protected override bool CouldAttack()
        {
            if (delayBetweenAttacks > 0 && currentAttackTry < delayBetweenAttacks)
            {
                currentAttackTry++;
                return false;
            }

            currentAttackTry = 0;
            return true;
        }

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            _moveBehaviour.RecalcMoveDirection();
            Vector2 direction = MoveVector.Direction();
            _animManager.Turn(direction);

            // Runs after every finished move; an urgent attack happens only on the calls the
            // counter lets through.
            characterEngine.SubscribeOnMoveFinish(() =>
            {
                if (CouldAttack())
                {
                    _characterEngine.UrgentAttack();
                }
            });

            // Plays the move animation at every move start, whatever the counter says.
            characterEngine.SubscribeOnMoveStart(() =>
            {
                _animManager.Play(AnimTypes.move);
            });

            if (_prepared) _animManager.Play(AnimTypes.prepare);
        }


        public override void MakeMove()
        {
            // Checked before MovesRemain, so the creation turn runs even when no moves remain.
            if (created)
            {
                OnCreated();
                return;
            }

            if (MovesRemain < 1) return;
            
            _willBePushed = false;
            _moveBehaviour.RecalcMoveDirection();
            Vector2 direction = MoveVector.Direction();
            _tileChecker.UpdateChecker(direction);

            // With preparationTime 2: the first turn prepares (count 0→1), the second only
            // refreshes the warning and waits (1→2), and the third resets both fields and acts.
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
        /// Spends the turn drawing the warning and waiting.
        /// </summary>
        private void OnCreated()
        {
            created = false;
            OnMoveFinish();
            _characterEngine.Wait();
        }

        /// <summary>
        /// On the creation turn it only draws the warning and returns false without calling the
        /// engine's Wait. Otherwise it returns true when a move or connection starts in the
        /// direction reported after _moveBehaviour.Wait, and false after falling back to Attack.
        /// </summary>
        public override bool Wait()
        {
            if (created)
            {
                created = false;
                OnMoveFinish();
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

        /// <summary>
        /// Calling CouldAttack here advances the counter; the warning is cleared whether or not the
        /// attack is prepared.
        /// </summary>
        protected override void Attack(System.Action onAttack = null)
        {
            _animManager.Play(AnimTypes.move);
            if (CouldAttack()) _characterEngine.PrepareAttack(onAttack, true);
            ClearCells();
        }

        /// <summary>
        /// The NeverMove check looks at the cell one step along the current direction from this
        /// object's position. Either that component or an obstacle reverses both direction and
        /// facing before the warning is drawn.
        /// </summary>
        private void Prepare()
        {
            IBattleGround battleGround = GameMaster.BattleGround;
            
            Vector2 direction = MoveVector.Direction();
            NeverMove neverMove = battleGround.CheckComponent<NeverMove>(direction + (Vector2)transform.position);
            if (_tileChecker.HaveObstacle() || neverMove != null)
            {
                Vector2 turnDirection = direction * -1;
                _moveBehaviour.SetDirection(turnDirection);
                _animManager.Turn(turnDirection);
            }

            _animManager.Play(AnimTypes.prepare);
            _prepared = true;
            OnMoveFinish();
            _characterEngine.Wait();
        }


        protected override void Move()
        {
            ClearCells();
            _characterEngine.Move(null, false);
        }

        protected void OnMoveFinish()
        {
            ClearCells();
            _moveBehaviour.RecalcMoveDirection();

            HighlightCells(Vector2.zero);
        }


        /// <summary>
        /// Attack cells are offset by position, direction and delta, and the cell straight ahead is
        /// added last. At (0,0) facing (0,1), with attack cell (1,0) and no delta, this yields
        /// (1,1) and then (0,1).
        /// </summary>
        private Vector2[] GetHelightCells(Vector2 delta)
        {
            Vector2 direction = MoveVector.Direction();
            Vector2[] parentArray = new Vector2[] { (Vector2)_characterTransform.position + direction + delta };
            return _attackCells.Select(attackCell => attackCell + delta + direction + (Vector2)_characterTransform.position)
                .Concat(parentArray).ToArray();
        }

        /// <summary>
        /// Only reads the counter, so no warning appears while attempts are still being skipped.
        /// </summary>
        private void HighlightCells(Vector2 delta)
        {
            if (delayBetweenAttacks > 0 && currentAttackTry < delayBetweenAttacks)
            {
                return;
            }

            SingletonOne<CellHighlightManager>.Instance.SetCellsColor(GetInstanceID(), GetHelightCells(delta),
                CellHighlightType.Red);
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
        /// While prepared, redraws the warning shifted to where the push will leave this enemy.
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
        /// Restores the unshifted warning when a push is withdrawn, unless OnPush has already
        /// marked the push as happening.
        /// </summary>
        public void OnWillUnpush()
        {
            if (!_prepared || _willBePushed) return;
            ClearCells();
            HighlightCells(Vector2.zero);
        }
    }
}
