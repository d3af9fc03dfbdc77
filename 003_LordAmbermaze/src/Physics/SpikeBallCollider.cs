/*
 * Handles the contacts of a spike ball in one of two modes. In one-time mode it attacks anything
 * not tagged wall, and on touching the player, an obstacle or a wall it destroys itself and runs
 * the callback from Init. Otherwise it attacks on every wall or battle-collider contact and stays.
 * Destruction runs once per Init and hides the moving object, or the destructible's object when no
 * move transform was given.
 */
using System;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using UnityEngine;

namespace LordAmbermaze.Physics
{
    public class SpikeBallCollider : MonoBehaviour, IHaveOnDeathEvent
    {
        [SerializeField] private bool oneTime = false;
        private bool _destroyed = false;
        
        private IAttacker _attacker;
        private IPooledEffect destroyPooledEffect;
        private IDestructible destructible;
        private Transform _moveTransform;
        private Action _callback;

        private void Awake()
        {
            _attacker = transform.parent.GetComponentInChildren<IAttacker>();
            destructible = GetComponentInParent<IDestructible>();
        }

        public void Init(Action callback, Transform moveTransform)
        {
            // Cleared so a reused ball can be destroyed again.
            _destroyed = false;
            _callback = callback;
            _moveTransform = moveTransform;
            destroyPooledEffect = GetComponent<IPooledEffect>();
            // Overrides the destructible found in Awake with the one on the move transform.
            destructible = moveTransform.GetComponent<IDestructible>();
        }
        
        private void OnTriggerEnter2D(Collider2D collider)
        {
            var isBattleCollider = collider.GetComponent<IBattleCollider>();
            if( oneTime )
            {
                if( collider.tag != "wall" )
                {
                    // Passes whatever IBattleCollider the other object has, possibly none.
                    _attacker.Attack( isBattleCollider );
                }
                if( collider.tag == "Player" || collider.tag == Tags.Obstacle|| collider.tag == "wall" )
                {
                    Destruction();
                    _callback?.Invoke();
                }
                return;
            }
            
            if(collider.tag != "wall" && isBattleCollider == null )
            {
                return;
            }
            _attacker.Attack( isBattleCollider );
        }

        public void Destruction()
        {
            if ( _destroyed )
            {
                return;
            }
            _destroyed = true;
            destroyPooledEffect?.Execute();
            destructible.MakeDestroy();

            if ( _moveTransform == null )
            {
                (destructible as MonoBehaviour)?.gameObject.SetActive( false );
                return;
            }
            
            _moveTransform.gameObject.SetActive( false );
        }
        public void OnDeathEvent()
        {
            Destruction();
        }
    }
}
