/*
 * Decides when a projectile hits something and stops: a trigger contact with an obstacle tag or an
 * IBattleCollider calls Collide, which attacks and halts the mover. It starts invincible, reacts
 * only 0.03 seconds after OnActivateEvent, and ignores everything once OnDeathEvent marks it dead.
 * A wall not present at spawn is hit at once when it sits in the cell the projectile is heading
 * to; otherwise the contact is held until the next TurnFinished, which moves the projectile back
 * to where it first touched the wall and collides there.
 */
using System.Collections;
using System.Collections.Generic;
using WELSANIA.Core;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using UnityEngine;
using Utils = WELSANIA.Core.Utils;

namespace LordAmbermaze.Physics
{
    public class ProjectileCollider : MonoBehaviour, IAttackCollider, IHaveOnDeathEvent, IHaveOnActivateEvent, IForceKillProjectile
    {
        protected IAttacker _attacker;
        protected IMover _mover;
        private IMoveBehaviour _moveBehaviour;
        
        private bool _dead;
        private bool _invincible = true;
        
        private Vector2 _lastPos;
        private Vector2 _wallCollisionPos;
        private bool inWall;
        private Transform _moveTransform;
        
        /// <summary>
        /// Colliders found at the spawn position by Init; walls among them never count as
        /// collisions, so a wall already overlapping the spawn cell does not stop the projectile.
        /// </summary>
        private List<Collider2D> _initColliders = new List<Collider2D>();

        protected virtual HashSet<string> obstacles => _obstacles;

        private static readonly HashSet<string> _obstacles = new HashSet<string>
        {    
            "wall",
            Tags.Projectile,
            Tags.Entrance,
        };

        private void OnEnable()
        {
            EventManager.StartListening( EventList.TurnFinished, OnTurnFinish );
        }

        private void OnDisable()
        {
            // Reset on disable so a reused projectile stays invincible until its next activation.
            _invincible = true;
            EventManager.StopListening( EventList.TurnFinished, OnTurnFinish );
        }

        public void Init(Transform moveTransform)
        {
            _attacker = moveTransform.GetComponentInChildren<IAttacker>();
            _mover = moveTransform.GetComponentInChildren<IMover>();
            _moveBehaviour = moveTransform.GetComponentInChildren<IMoveBehaviour>();
            _moveTransform = moveTransform;
            // Seeds _lastPos from the start position before any turn has finished.
            OnTurnFinish();
            var battleGround = GetComponentInParent<BattleGround>();
            _initColliders = battleGround.CheckComponents<Collider2D>(transform.position);
        }

        private void OnTurnFinish()
        {
            // _lastPos is the position at the end of each turn and is the base of the next-cell
            // check in OnTriggerEnter2D.
            _lastPos = transform.position;
            if (inWall)
            {
                _moveTransform.position = _wallCollisionPos;
                Collide();
            }
        }
        
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if( _dead || _invincible )
            {
                return;
            }
            
            IBattleCollider isBattleCollider = collider.GetComponent<IBattleCollider>();

            if( collider.CompareTag( "Half" ))
            {
                return;
            }
            
            if(! obstacles.Contains( collider.tag) && isBattleCollider == null)
            {
                return;
            }

            if (collider.CompareTag("wall") && ! _initColliders.Contains(collider) )
            {
                if (!inWall)
                {
                    // Only the first touch records the position, so overlapping several walls
                    // keeps the earliest contact point.
                    _wallCollisionPos = _moveTransform.position;
                }
                inWall = true;
                
                // Example: last position (2,3) with move vector (1,0) expects (3,3); a wall there
                // is 0 away and collides now, while a wall at (4,3) is 1 away and waits for the
                // turn to end.
                if (Vector2.Distance(collider.transform.position, _lastPos + _moveBehaviour.GetMoveVector()) > .1f)
                {
                    return;
                }
            }

            Collide(isBattleCollider);
        }
        
        private void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.CompareTag("wall") && ! _initColliders.Contains(collider))
            {
                inWall = false;
            }
        }

        /// <summary>
        /// The collider is null when this runs at turn end from inside a wall.
        /// </summary>
        public virtual void Collide(IBattleCollider collider = null)
        {
            _attacker.Attack(collider);
            _mover.Stop();
        }

        public void OnDeathEvent()
        {
            _dead = true;
        }
        
        public void OnActivateEvent()
        {
            _dead = false;
            _invincible = true;
            StartCoroutine( StartEvent() );
        }        
        private IEnumerator StartEvent()
        {
            yield return new WaitForSeconds(.03f);
            _invincible = false;
        }
    }
}
