/*
 * Drives a cactus variant that fires its attacker when hit, in a direction derived from the hit,
 * then waits three turn ends before it can fire again. Hits come through the condition component
 * wired in Init. A projectile found on its tile when it restores also counts as a hit. With
 * singleTimeUse set, it dies after its first shot, and boss damage kills it outright without a
 * shot. Clearing the room deactivates it permanently unless alwaysActive is set. Unlike
 * ExplosiveCactusBehaviour, it neither defers hits while blocked nor registers again on restore.
 */
using System;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.Animations;
using WELSANIA.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Physics;
using LordAmbermaze.Behaviour.BehaviourAttackTarget;
using LordAmbermaze.Monsters;
using LordAmbermaze.Effects;

namespace LordAmbermaze.Behaviour
{
    public class ExplosiveCactusBehaviour2 : MonoBehaviour, IBehaviour
    {
        private IBehaviourCondition _iBehaviourCondition;
        private ICharacterEngine _characterEngine;
        private IAnimManager _animManager;
        private IAttacker _attacker;
        private BattleManager _battleManager;
        private AttackTarget _attackTarget;
        private bool _active = true;
        private bool _deactivated = false;
        private bool _prepareAttack;
        private int _waitTurns = 3;
        private int _curWaitTurns;
        private Monster_UUID saver;
        [SerializeField] private bool alwaysActive;
        /// <summary>
        /// When set, the cactus dies right after its first shot, and boss damage kills it without a
        /// shot.
        /// </summary>
        [SerializeField] private bool singleTimeUse;

        private Animator _anim;
        private IBlocker _blocker;
        private float _activationTime;

        public Vector2 MoveVector { get; }

        public int MovesRemain { get; }

        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _iBehaviourCondition = GetComponent<IBehaviourCondition>();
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

            // When saver.used_id() is true, the cactus starts with the deactivate animation bool
            // set, as a half target; unlike the other cactus, it calls no CustomDestroy here.
            if (saver.used_id() && (!alwaysActive))
            {
                _anim.enabled = false;
                _anim.SetBool("deactivate", true);
                _attackTarget.ChangeTargetType(AttackTargetType.Half);
                _anim.enabled = true;
            }
        }

        private void OnEnable()
        {
            // Looked up from the parents because OnEnable can run before Init.
            _battleManager = _battleManager ?? transform.GetComponentInParent<BattleManager>();

            _battleManager.OnRoomCleared += Deactivate;

            EventManager.StartListening(EventList.TurnFinished, CheckTurns);
            EventManager.StartListening(EventList.MoveStarted, OnMoveStarted);
        }

        private void OnDisable()
        {
            _battleManager = _battleManager ?? transform.GetComponentInParent<BattleManager>();

            _battleManager.OnRoomCleared -= Deactivate;

            EventManager.StopListening(EventList.TurnFinished, CheckTurns);
            EventManager.StopListening(EventList.MoveStarted, OnMoveStarted);
        }

        private void OnTurnFinish()
        {
            if(_deactivated == true || !_active) return;

            ProjectileCollider projectile = _battleManager.BattleGround.CheckComponent<ProjectileCollider>(transform.position);
            if(projectile != null)
            {
                // If the projectile has an IMoveBehaviour parent, its move vector is read before
                // Collide is called; otherwise this stays null and OnChangeState falls back to
                // other sources.
                Vector2? attackDirection = projectile.GetComponentInParent<IMoveBehaviour>()?.GetMoveVector();
                projectile.Collide();
                // A built 1-damage neutral common hit whose attacker transform is the projectile,
                // so OnChangeState can derive a direction from it.
                DamageDetails damageDetails = new DamageDetails(1, Group.Neutral, DamageType.Common, null, null, projectile.transform);
                OnChangeState(damageDetails, attackDirection);
            }
        }

        private void OnMoveStarted()
        {
            if(_deactivated) return;

            if(_active == false && _curWaitTurns <= 1)
            {
                _animManager.Play(AnimTypes.restore);
            }
        }

        private void Deactivate()
        {
            if(alwaysActive == true) return;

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

            // Same countdown as the other cactus: with _waitTurns 3, the turn end in the
            // explosion's frame is skipped and the third later one restores it. There is no branch
            // for held hits here.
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
        }

        private void Restore()
        {
            _attackTarget.ChangeTargetType(AttackTargetType.Enemy);
            _active = true;
        }

        private void OnChangeStatePrepare(DamageDetails damageDetails)
        {
            // Checked before the active test, so a single-use cactus dies from boss damage even
            // while inactive or deactivated.
            if(damageDetails.DamageType == DamageType.BossDamage && singleTimeUse == true)
            {
                Death();
                return;
            }
            if(_active == false || _deactivated == true) return;

            OnChangeState(damageDetails);
        }

        private void OnChangeState(DamageDetails damageDetails, Vector2? attackDirectionExternal = null)
        {
            if(_active == false || _deactivated == true) return;

            _activationTime = Time.time;
            _prepareAttack = false;
            Vector3 hitPos = transform.position;
            ProjectileBehaviour projectile = damageDetails.AttackerTransform?.GetComponentInParent<ProjectileBehaviour>();
            // Without an attacker transform, attackPos equals hitPos, so the fallback direction is
            // zero.
            Vector3 attackPos = damageDetails.AttackerTransform != null ? damageDetails.AttackerTransform.position : hitPos;

            // Precedence from lowest to highest: the hit offset, the external vector, the
            // projectile's MoveVector, then zero for explosions. Example: an attacker at (2, 0)
            // and the cactus at (3, 0) give (1, 0), a shot pointing away from the attacker.
            Vector2 attackDirection = attackDirectionExternal != null ? (Vector2)attackDirectionExternal : (Vector2)(hitPos - attackPos);
            if(projectile != null)
            {
                attackDirection = projectile.MoveVector;
            }
            if(damageDetails.DamageType == DamageType.Explosion || damageDetails.DamageType == DamageType.SelfExplosion)
            {
                attackDirection = Vector2.zero;
            }
            _anim.SetBool("hide", true);
            // The closure captures the direction and fires it 0.01 seconds later; Unity's
            // normalized returns zero for a zero vector, so explosion hits shoot with no
            // direction.
            Utils.SetTimeOut(() => {
                _attacker.Attack(attackDirection.normalized);
            }, 0.01f);
            // _active is cleared and the countdown set right away, so a second hit during the 0.01
            // s delay is ignored.
            _active = false;
            _curWaitTurns = _waitTurns;
            _attackTarget.ChangeTargetType(AttackTargetType.Half);

            if(singleTimeUse == true)
            {
                Death();
            }
        }

        /// <summary>
        /// Reports the death to Monster with Death(true) and starts the destroy animation; OnHide
        /// separately forwards to Monster.OnDeath.
        /// </summary>
        private void Death()
        {
            GetComponent<Monsters.Monster>().Death(true);
            _animManager.Animator.SetTrigger("destroy");
        }

        public void OnHide()
        {
            GetComponent<Monsters.Monster>().OnDeath();
        }

        /// <summary>
        /// The cactus never moves, so the IBehaviour move hooks and the bool overload of
        /// OnChangeState are empty.
        /// </summary>
        public void MakeMove() { }
        public bool Wait() { return false; }
        public void OnMoveDone() { }
        public void SpendMove(bool all) { }
        public void RefreshMoveSteps() { }
        public void OnChangeState(bool active) { }
    }
}
