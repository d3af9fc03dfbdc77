/*
 * Fires a projectile in the attack direction through an IProjectileFactory found under the moving
 * transform.
 */
using System;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class FireAttacker : MonoBehaviour, IAttacker
    {
        private float _time = 0.1f;

        private IProjectileFactory _projectileFactory;

        /// <summary>
        /// Must run before Attack, because _projectileFactory stays null until then.
        /// </summary>
        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _projectileFactory = moveTransform.GetComponentInChildren<IProjectileFactory>();
            _projectileFactory.Init(battleManager, moveTransform);
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        public void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            // The second argument is always a zero vector.
            _projectileFactory.CreateProjectile(attackDirection,new Vector2());
        }
    }
}
