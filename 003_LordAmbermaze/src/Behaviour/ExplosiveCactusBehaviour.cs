/*
 * Drives a stationary cactus monster that explodes when its condition component reports a hit,
 * then stays inactive for three turn ends before restoring. Init wires the condition, animation,
 * attacker and blocker components. Turn and move events arrive through EventManager only while the
 * component is enabled. A hit that lands while attacks are blocked is held in _prepareAttack and
 * fired at the next TurnFinished. Clearing the room deactivates the cactus for good unless
 * alwaysActive is set, and saves its id through Monster_UUID.
 */
using UnityEngine;
using System;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.Damage;
using LordAmbermaze.Behaviour.BehaviourAttackTarget;
using LordAmbermaze.Battle;
using LordAmbermaze.Physics;
using LordAmbermaze.Monsters;

namespace LordAmbermaze.Behaviour
{
    public class ExplosiveCactusBehaviour : MonoBehaviour, IBehaviour
    {
        [SerializeField] private bool alwaysActive;

        private IBehaviourCondition _iBehaviourCondition;
        private ICharacterEngine _characterEngine;
        private IAnimManager _animManager;
        private IAttacker _attacker;
        private IMonster _monster;
        private BattleManager _battleManager;
        private AttackTarget _attackTarget;
        private bool _active = true;
        private bool _deactivated = false;
        private bool _prepareAttack;
        /// <summary>
        /// Turns the cactus stays inactive after exploding; _curWaitTurns counts down from this
        /// value in CheckTurns.
        /// </summary>
        private int _waitTurns = 3;
        private int _curWaitTurns;
        private Monster_UUID saver;

        private Animator _anim;
        private IBlocker _blocker;
        /// <summary>
        /// Time.time of the last explosion, so a TurnFinished raised in the same frame is not
        /// counted as a waiting turn.
        /// </summary>
        private float _activationTime;

        public Vector2 MoveVector { get; }

        public int MovesRemain { get; }

        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _iBehaviourCondition = GetComponent<IBehaviourCondition>();
            _monster = GetComponent<Monsters.Monster>();
            _iBehaviourCondition.Init(moveTransform);
            _iBehaviourCondition.OnChangeState += OnChangeStatePrepare;
            _characterEngine = characterEngine;
            _battleManager = moveTransform.GetComponentInParent<BattleManager>();
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _attacker = moveTransform.GetComponentInChildren<IAttacker>();
            _anim = moveTransform.GetComponentInChildren<Animator>();
            _blocker = moveTransform.GetComponentInParent<IBlocker>();
            _attackTarget = GetComponent<AttackTarget>();

            saver = GetComponent<Monsters.Monster_UUID>();

            // When saver.used_id() is true and the cactus is not always active, it starts with the
            // deactivate animation bool set, as a half target, and calls CustomDestroy after 0.1
            // seconds.
            if (saver.used_id() && (!alwaysActive))
            {
                _anim.enabled = false;
                _anim.SetBool("deactivate", true);
                _attackTarget.ChangeTargetType(AttackTargetType.Half);
                Utils.SetTimeOut(_characterEngine.CustomDestroy, 0.1f);
                _anim.enabled = true;
            }
        }

        public void ForceDeath()
        {
            // Clearing _active first makes OnChangeState and OnTurnFinish ignore any hit that
            // arrives during death.
            _active = false;
            Death();
        }

        public void Death()
        {
            _anim.SetTrigger("destroy");
            // Colliders are turned off and the component is disabled before the Monster death
            // call; disabling it runs OnDisable, which removes the event listeners.
            foreach (Collider2D collider in transform.GetComponentsInChildren<Collider2D>())
            {
                collider.enabled = false;
            }
            this.enabled = false;
            gameObject.GetComponent<Monsters.Monster>().Death(true);
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, CheckTurns);
            EventManager.StartListening(EventList.MoveStarted, OnMoveStarted);

            // OnEnable can run before Init has set _battleManager, so it is looked up from the
            // parents here.
            _battleManager = _battleManager ?? transform.GetComponentInParent<BattleManager>();

            _battleManager.OnRoomCleared += Deactivate;
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, CheckTurns);
            EventManager.StopListening(EventList.MoveStarted, OnMoveStarted);

            _battleManager = _battleManager ?? transform.GetComponentInParent<BattleManager>();

            _battleManager.OnRoomCleared -= Deactivate;
        }

        private void OnTurnFinish()
        {
            if(_deactivated == true || !_active) return;

            // Runs right after Restore, so a projectile already on the cactus's tile is consumed
            // and sets it off at once.
            ProjectileCollider projectile = _battleManager.BattleGround.CheckComponent<ProjectileCollider>(transform.position);
            if(projectile != null)
            {
                projectile.Collide();
                OnChangeState();
            }
        }

        private void OnMoveStarted()
        {
            if(_deactivated) return;

            // A _curWaitTurns of 1 means the next TurnFinished restores the cactus, so the restore
            // animation starts one turn early.
            if(_active == false && _curWaitTurns <= 1)
            {
                _animManager.Play(AnimTypes.restore);
            }
        }

        private void Deactivate()
        {
            if(alwaysActive == true) return;

            // Nothing in this class clears _deactivated, so every handler ignores later events.
            saver.TrySaveID();

            _deactivated = true;
            _anim.SetBool("deactivate", true);
            if(_active == true)
            {
                _animManager.Play(AnimTypes.attack);
            }
            _active = false;
            _attackTarget.ChangeTargetType(AttackTargetType.Half);
        }

        private void CheckTurns()
        {
            if(_deactivated == true) return;

            // With _waitTurns 3, the explosion's own frame is skipped, then later turn ends take
            // the counter to 2, 1 and 0, restoring on the third. The extra decrement leaves it at
            // -1, or at 2 if OnTurnFinish has just set the cactus off again and reset the counter
            // to 3.
            if(_active == false && !Mathf.Approximately(_activationTime, Time.time))
            {
                _curWaitTurns--;
                if(_curWaitTurns <= 0)
                {
                    Restore();
                    OnTurnFinish();
                    _curWaitTurns--;
                }
            }
            else if(_prepareAttack == true)
            {
                OnChangeState();
            }
        }

        private void Restore()
        {
            _attackTarget.ChangeTargetType(AttackTargetType.Enemy);
            _battleManager.BattleGround.Register(_monster);
            _active = true;
        }

        private void OnChangeStatePrepare(DamageDetails damageDetails)
        {
            if(_active == false || _deactivated == true) return;

            // While attacks are blocked, the explosion is deferred to CheckTurns instead of
            // dropped.
            if(_blocker.IsBlocked(Blocks.Attacks))
            {
                _prepareAttack = true;
                return;
            }

            OnChangeState();
        }

        private void OnChangeState()
        {
            if(_active == false || _deactivated == true) return;

            _activationTime = Time.time;
            _prepareAttack = false;
            _animManager.Play(AnimTypes.attack);
            _active = false;
            _curWaitTurns = _waitTurns;
            // UrgentAttack runs before CustomDestroy; the damage details are not passed on, so the
            // explosion does not depend on where the hit came from.
            _characterEngine.UrgentAttack();
            _characterEngine.CustomDestroy();
            _attackTarget.ChangeTargetType(AttackTargetType.Half);
        }

        /// <summary>
        /// The cactus never moves, so the IBehaviour move hooks do nothing; the bool overload of
        /// OnChangeState is empty too, and hits go through the private parameterless one.
        /// </summary>
        public void MakeMove() { }
        public bool Wait() { return false; }
        public void OnMoveDone() { }
        public void SpendMove(bool all) { }
        public void RefreshMoveSteps() { }
        public void OnChangeState(bool active) { }
    }
}
