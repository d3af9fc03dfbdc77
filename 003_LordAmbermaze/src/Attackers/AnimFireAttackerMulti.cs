/*
 * Fires projectiles in a fixed set of directions. Awake turns the serialized directions into
 * vectors. Init takes the animation manager and projectile factory from the mover and initialises
 * the factory. Attack plays the attack animation, and at its action moment one projectile is fired
 * per vector, then the callback runs. The attack direction passed in plays no part, and without an
 * animation manager the shot is immediate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    /// <summary>
    /// Fires a projectile in every configured direction at the animation's attack moment.
    /// </summary>
    public class AnimFireAttackerMulti : MonoBehaviour, IAttacker
    {
        [SerializeField] private EMoveDirection[] _fireDirections = new EMoveDirection[0];

        protected IAnimManager _animManager;
        protected IProjectileFactory _projectileFactory;
        protected IEnumerable<Vector2> _fireVectors;
        protected Transform _moveTransform;

        protected virtual void Awake()
        {
            // ToList runs the conversion once, so each attack reuses the same vectors.
            _fireVectors = _fireDirections.Select(direction => Utils.DirectionToVector(direction)).ToList();
        }

        public virtual void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _projectileFactory = moveTransform.GetComponentInChildren<IProjectileFactory>();
            _projectileFactory.Init(battleManager, moveTransform);
            _moveTransform = moveTransform;
        }

        /// <summary>
        /// This attacker does not hit a collider given to it directly.
        /// </summary>
        public void Attack(IBattleCollider charCollider)
        {
        }

        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            if (_animManager != null)
                _animManager.Play(AnimTypes.attack, () => OnFire(onAttackMoment));
            else
                OnFire(onAttackMoment);
        }

        private void OnFire(Action onAttackMoment)
        {
            foreach (var fireVector in _fireVectors)
                AttackDirection(fireVector);
            onAttackMoment?.Invoke();
        }

        protected virtual void AttackDirection(Vector2 fireVector)
        {
            var projectileGO = _projectileFactory.CreateProjectile(fireVector);
            // The projectile makes its first move right away, in the same turn as the shot.
            projectileGO.GetComponent<IProjectile>().MakeMove();
        }
    }
}
