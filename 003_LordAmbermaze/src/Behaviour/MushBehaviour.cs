/*
 * A monster behaviour that alternates between a preparing turn and an acting turn. On an
 * unprepared turn it picks a direction its zones allow, aims its child MushroomAttacker that way,
 * plays the prepare animation and waits. On the next turn it attacks if the tile checker allows;
 * otherwise it moves, connects or prepares again. Init must run first, since it finds the
 * attacker, initialises the zones and hooks the engine's move events.
 */
using WELSANIA.Core;
using LordAmbermaze.Attackers;
using LordAmbermaze.Core;
using LordAmbermaze.Monsters;
using UnityEngine;
using Vector2Int = UnityEngine.Vector2Int;

namespace LordAmbermaze.Behaviour
{
    public class MushBehaviour : MoveAttackBehaviour
    {
        /// <summary>
        /// When set in the inspector, Init plays the prepare animation and the first MakeMove acts
        /// instead of preparing.
        /// </summary>
        [SerializeField] private bool _prepared;
        [SerializeField] private ColliderZone _moveZone, _prohibitedZone;

        private MushroomAttacker attackerPrepare;

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);

            RefreshMoveDirection();
            _moveBehaviour.RecalcMoveDirection();
            var moveDirection = MoveVector.Direction();

            _moveZone.Init();
            _prohibitedZone?.Init();

            _animManager.Turn(moveDirection);
            
            attackerPrepare = moveTransform.GetComponentInChildren<MushroomAttacker>();

            // After every finished move the engine is told to attack at once.
            characterEngine.SubscribeOnMoveFinish(_characterEngine.UrgentAttack);
            characterEngine.SubscribeOnMoveStart(() => _animManager.Play(AnimTypes.move));
            if (_prepared)
            {
                _animManager.Play(AnimTypes.prepare);
            }
        }

        private void RefreshMoveDirection()
        {
            if (_moveBehaviour is Monsters.MoveBehaviour.IRefresheable refresheable)
            {
                refresheable.Refresh();
            }
        }
        
        private void RecalcDirection()
        {
            _moveBehaviour.RecalcMoveDirection();
            _tileChecker.UpdateChecker(MoveVector);
        }

        
        public override void MakeMove()
        {
            // With no moves left the turn is skipped entirely.
            if (MovesRemain < 1)
            {
                return;
            }

            if (_prepared)
            {
                // Cleared before acting so each preparation is spent once; the following turn
                // prepares again unless TryMove already did.
                _prepared = false;
                
                if (_tileChecker.CouldAttack())
                {
                    Attack();
                }
                else
                {
                    TryMove();
                }
                return;
            }

            Prepare();
        }

        private void TryMove()
        {
            // MoveVector may have changed since Prepare, so the checker is refreshed before
            // testing it.
            _tileChecker.UpdateChecker(MoveVector);
            
            if (CouldMove())
            {
                var moveDirection = MoveVector.Direction();
                _animManager.Turn(moveDirection);
                
                Move();
            }
            else if (_tileChecker.ShouldConnect())
            {
                Connect();
            }
            else
            {
                Prepare();
            }
        }

        public override bool Wait()
        {
            _characterEngine.Wait();
            return false;
        }

        protected override void Attack(System.Action onAttack = null)
        {
            _animManager.Play(AnimTypes.move);
            _characterEngine.PrepareAttack(onAttack, true);
        }

        private bool CouldMove()
        {
            var moveZone = _moveZone.Tiles;
            var prohibitedZone = _prohibitedZone?.Tiles;
            // The target tile is the current position plus the move vector, e.g. (2,3) with (1,0)
            // gives (3,3).
            var tile = (MoveVector + (Vector2)transform.position).ToVector2Int();

            if (_tileChecker.CouldMove() && moveZone.Contains(tile))
            {
                // The prohibited zone only restricts movement when it exists and is active.
                if (_prohibitedZone == null || _prohibitedZone.inactive)
                {
                    return true;
                }

                return !prohibitedZone.Contains(tile);
            }

            return false;
        }

        private void Prepare()
        {
            RefreshMoveDirection();
            RecalcDirection();
            
            // Keeps recalculating until the direction is legal or the vector becomes zero.
            while (!CouldMove() && MoveVector != Vector2.zero)
            {
                RecalcDirection();
            }
            
            attackerPrepare.PrepareAttack(MoveVector);
            _animManager.Play(AnimTypes.prepare);
            // Marks the next MakeMove as the acting turn.
            _prepared = true;
            _characterEngine.Wait();
        }
        
        protected override void Move()
        {
            // A step is carried out as a jump.
            _characterEngine.Jump(null, false, 0f);
        }
    }
}
