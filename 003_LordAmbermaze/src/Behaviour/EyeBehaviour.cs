/*
 * Drives an eye monster that alternates moving and attacking on its turns and is stunned for a few
 * turns after a set number of turns. MakeMove picks the action from _prepared. The inherited move
 * behaviour, the tile checker and the character engine carry that action out. OnMoveFinish,
 * subscribed in Init, asks the prepare-attack component to show the next attack. Push
 * notifications are forwarded to that component, and a pending push makes the next Wait run a full
 * turn.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using LordAmbermaze.Monsters;
using LordAmbermaze.Core.Interfaces;

namespace LordAmbermaze.Behaviour
{

    public class EyeBehaviour : MoveAttackBehaviour, IChangeOnPush
    {
        /// <summary>
        /// The stun check happens only after attack turns. Example with 6 and 2: moves on turns 1,
        /// 3 and 5, attacks on 2, 4 and 6, then stunned; it waits on turns 7 and 8 and acts again
        /// on turn 9.
        /// </summary>
        [SerializeField] int turnsBeforeStun = 6;
        [SerializeField] int stunTurns = 2;
        [SerializeField] private GameObject stun;

        [SerializeField] private bool _prepared;
        [SerializeField] private bool _stunned;
        [SerializeField] private bool _willBePushed;

        /// <summary>
        /// Counts every MakeMove call, including stunned turns and those with no moves left, and
        /// resets when a stun starts or ends.
        /// </summary>
        private int _curTurns = 0;
        private IPrepareAttack attackerPrepare;
        private Monster monster;

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            monster = moveTransform.GetComponent<Monster>();

            _moveBehaviour.RecalcMoveDirection();
            Vector2 moveVector = MoveVector.Direction();
            _animManager.Turn(moveVector);

            attackerPrepare = moveTransform.GetComponentInChildren<IPrepareAttack>();

            _characterEngine.SubscribeOnMoveFinish(OnMoveFinish);
        }

        public override void MakeMove()
        {
            if(monster.IsDead) return;
            
            _curTurns++;

            if(_stunned == true)
            {
                OnStun();
                return;
            }
            if(MovesRemain < 1)
            {
                return;
            }

            _moveBehaviour.RecalcMoveDirection();

            Vector2 moveVector = MoveVector.Direction();
            _animManager.Turn(moveVector);
            _tileChecker.UpdateChecker(moveVector);

            // The flag flips every acting turn, so attacks and moves alternate; it is set before
            // TryMove, so the next turn attacks even if this move was blocked.
            if(_prepared == true)
            {
                _prepared = false;
                Attack();

                CheckStun();
                return;
            }
            else
            {
                _prepared = true;
                TryMove();
            }
        }

        private void OnStun()
        {
            _characterEngine.Wait();
            if(_curTurns >= stunTurns)
            {
                _curTurns = 0;
                _stunned = false;
                stun.SetActive(false);
            }
        }

        private void CheckStun()
        {
            if(_curTurns >= turnsBeforeStun)
            {
                _curTurns = 0;
                _stunned = true;
                stun.SetActive(true);
            }
        }

        private void TryMove()
        {
            if(_tileChecker.CouldMove())
            {
                Vector2 moveVector = MoveVector.Direction();
                _animManager.Turn(moveVector);
                Move();
            }
            else if(_tileChecker.ShouldConnect())
            {
                Connect();
            }
        }

        /// <summary>
        /// A push flagged by OnPush turns this wait into a full MakeMove, which also counts as a
        /// turn. Otherwise the eye tries to move or connect along the recalculated direction, and
        /// if neither works it prepares the next attack and returns false.
        /// </summary>
        public override bool Wait()
        {
            if(_willBePushed == true)
            {
                MakeMove();
                _willBePushed = false;
                return true;
            }
            _moveBehaviour.Wait();

            Vector2 moveVector = MoveVector.Direction();
            _tileChecker.UpdateChecker(moveVector);

            if(_tileChecker.CouldMove())
            {
                _animManager.Turn(moveVector);
                Move();
                return true;
            }
            else if(_tileChecker.ShouldConnect())
            {
                Connect();
                return true;
            }
            OnMoveFinish();
            return false;
        }

        protected override void Attack(Action onAttack = null)
        {
            // The onAttack callback is ignored; the attack goes through PrepareAttack on the
            // character engine.
            _characterEngine.PrepareAttack(null, true);
        }

        protected override void Move()
        {
            _animManager.Play(AnimTypes.move);
            _characterEngine.Move(null, false);
        }

        /// <summary>
        /// The clear waits 0.2 seconds and applies only if the prepare-attack component is
        /// IClearable.
        /// </summary>
        public void RemoveEffects()
        {
            Utils.SetTimeOut(() => {
                if(attackerPrepare is IClearable clear)
                {
                    clear.Clear();
                }
            }, 0.2f);
        }

        /// <summary>
        /// Subscribed to the engine's move finish in Init and also called from Wait when no move is
        /// possible, so the next attack is prepared either way.
        /// </summary>
        public void OnMoveFinish()
        {
            _animManager.SetParameter(AnimParam.move, false);
            Prepare();
        }

        private void Prepare()
        {
            // Does nothing when moveTransform has no IPrepareAttack child.
            attackerPrepare?.PrepareAttack();
        }

        /// <summary>
        /// Push callbacks reach the prepare-attack component only if it implements
        /// IPrepareAttackPushable.
        /// </summary>
        public void OnWillPush(Vector2 pushVector)
        {
            if(attackerPrepare is IPrepareAttackPushable pushable)
            {
                pushable.OnWillPush(pushVector);
            }
        }

        public void ClearCells()
        {
            if(attackerPrepare is IPrepareAttackPushable pushable)
            {
                pushable.ClearCells();
            }
        }

        public void OnWillUnpush()
        {
            if(attackerPrepare is IPrepareAttackPushable pushable)
            {
                pushable.OnWillUnpush();
            }
        }

        public void OnPush()
        {
            if(attackerPrepare is IPrepareAttackPushable pushable)
            {
                pushable.OnPush();
            }
            // Set even when the component is not pushable, so the next Wait runs MakeMove.
            _willBePushed = true;
        }
    }
}
