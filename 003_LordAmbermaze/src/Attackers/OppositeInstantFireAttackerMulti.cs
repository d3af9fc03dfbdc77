/*
 * Shoots one pooled projectile along a direction until it is stopped, then turns the landing cell
 * into a delayed explosion. Init finds a BombAttacker under this object, gives it the serialized
 * damage type, and initialises it. The blocker here comes from the move transform's parents.
 * AttackDirection works out the landing cell, holds the Battle block while the projectile tweens
 * there, moves the bomb onto that cell, and sets off the bomb when the turn ends, or right away if
 * no turn is active. The landing vector and the projectile's animator are kept in fields, so the
 * explosion uses the last shot's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using LordAmbermaze.Projectiles;
using LordAmbermaze.Pools;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class OppositeInstantFireAttackerMulti : MonoBehaviour, IAttacker, IPrepareAttack, IClearPreparation
    {
        private IBattleManager _battleManager;
        
        protected IAnimManager _animManager;
        protected IProjectileFactory _projectileFactory;
        [SerializeField] private ProjectileType _projectileType;
        private float _time = 0.1f;
        private float _shotTime = 0.05f;

        /// <summary>
        /// Handed to the bomb in Init before the bomb is initialised.
        /// </summary>
        [SerializeField] private DamageType customDamageType = DamageType.BossDamage;
		
        [SerializeField] private EMoveDirection[] _fireDirections;
        protected IEnumerable<Vector2> _fireVectors;
        protected Transform _moveTransform;
        private IBlocker _blocker;
        private BombAttacker _bombAttacker;
        /// <summary>
        /// Tile slot types that stop the shot; an Enemy or Player reported by CheckNextMovePos also
        /// stops it.
        /// </summary>
        protected SlotType[] arrowObstacles = new[] {SlotType.DestructibleObject, SlotType.Wall, SlotType.Obstacle, SlotType.Player};
        /// <summary>
        /// Step count from the last CalcDestinationPoint, used to scale the flight time.
        /// </summary>
        private int _distance;
        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            // Searched under this object, not under the move transform.
            _bombAttacker = transform.GetComponentInChildren<BombAttacker>();
            _bombAttacker.SetDamageType(customDamageType);
            _bombAttacker.Init(battleManager, moveTransform);
            _moveTransform = moveTransform;
            _battleManager = battleManager;
            _blocker = moveTransform.GetComponentInParent<IBlocker>();
        }
        
        private IBattleCollider GetAttackedCollider(Vector2 attackDirection)
        {
            Vector2 nextPos = (Vector2)_moveTransform.position + attackDirection;
            return _battleManager.BattleGround.GetTileCharCollider(nextPos);
        }

        /// <summary>
        /// Set during one shot and read in OnTurnFinished; a later shot overwrites both before an
        /// earlier explosion runs.
        /// </summary>
        private Vector2 lastAttackVector;
        private Animator lastAnimator;
        public void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            // The animation starts without a callback, and the onAttackMoment argument is not
            // used.
            _animManager.Play(AnimTypes.attack);
            AttackDirection(attackDirection);
        }

        private void OnTurnFinished()
        {
            // The bomb is already at the landing cell and attacks with the stored shot direction.
            _bombAttacker.Attack(lastAttackVector);
            lastAnimator.SetTrigger("explode");
            // Unsubscribes so the bomb fires once per subscription and not on every later turn
            // end.
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinished);
        }

        /// <summary>
        /// When set, only the first call to AttackDirection fires, because used stays true
        /// afterwards.
        /// </summary>
        public bool oneTime; 
        private bool used; 
        protected void AttackDirection(Vector2 fireVector)
        {
            if (oneTime && used)
            {
                return;
            }
            used = true;
            GameObject gameObj = ProjectilesManager.Instance.CreateProjectile(_projectileType, transform.position);
            var projectile = gameObj.GetComponent<PooledProjectile>();
            lastAnimator = projectile.GetComponent<Animator>();
            // Held until the projectile arrives, or at once when it does not travel.
            _blocker.Block(Blocks.Battle);
            var destinationPoint = CalcDestinationPoint(fireVector);
            Action attackMomentAction = () =>
            {
                // Unity's null check catches a projectile object that was destroyed during the
                // flight, and the rest is then skipped.
                if (gameObj == null)
                    return;
                _blocker.Unblock(Blocks.Battle);
                _bombAttacker.transform.position = destinationPoint;
                lastAttackVector = fireVector;
                if (_battleManager.IsTurnActive)
                {
                    EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
                }
                else
                {
                    OnTurnFinished();
                }
            };
            // A zero direction, or a landing point within 0.1 of the start, skips the tween and
            // lands at once.
            if (fireVector == Vector2.zero || ((Vector2)transform.position-destinationPoint).magnitude < 0.1f)
            {
                attackMomentAction();
                return;
            }
            // Linear flight lasting the greater of 0.05 per step and 0.3 divided by the game time
            // scale; example: 3 steps at time scale 1 gives max(0.15, 0.3) = 0.3 seconds.
            gameObj.transform.DOMove(destinationPoint, Mathf.Max(_shotTime * _distance, 0.3f / GameMaster.TimeScale)).SetEase(Ease.Linear)
                   .OnComplete(() => { attackMomentAction(); });
        }

        /// <summary>
        /// Walks from this position one direction step at a time for at most 19 steps and returns
        /// the cell before the step that stopped it. Example: start (0,0), direction (1,0), wall at
        /// (3,0): steps reach (1,0), (2,0), then stop at (3,0), so _distance is 3 and (2,0) is
        /// returned.
        /// </summary>
        private Vector2 CalcDestinationPoint(Vector2 direction)
        {
            Vector2 destinationPoint = (Vector2)transform.position;
            for (int i = 1; i < 20; i++)
            {
                _distance = i;
                destinationPoint += direction;
                var slotType = _battleManager.BattleGround.GetTileData(destinationPoint);
                SlotType nextMovePos = _battleManager.BattleGround.CheckNextMovePos(destinationPoint);
                if (arrowObstacles.Contains(slotType.slotType) || nextMovePos == SlotType.Enemy ||  nextMovePos == SlotType.Player || i == 19)
                    break;
            }
            // If the first step is blocked, this returns the start position, which the 0.1 check
            // in AttackDirection treats as no flight.
            return destinationPoint - direction;
        }
        
        public void Attack(IBattleCollider charCollider)
        {
        }

        private void Awake()
        {
            _fireVectors = _fireDirections.Select(direction=> Utils.DirectionToVector(direction));
        }

        public void PrepareAttack()
        {
            // Preparation and clearing go straight to the bomb attacker.
            _bombAttacker.PrepareAttack();
        }

        public void ClearPrepareAttack()
        {
            _bombAttacker.ClearPrepareAttack();
        }
    }
}
