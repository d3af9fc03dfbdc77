/*
 * Makes a one-shot explosive plant: the first hit plays the damage reaction, fires its attacker,
 * saves the kill through its id and disables the collider object so it gets no more triggers. A
 * cactus whose kill was already saved ignores hits.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Monsters;
using UnityEngine;

namespace LordAmbermaze.Obstacles
{
    public class ExplosiveCactus : MonoBehaviour, IDamageable
    {
        private IBattleCollider _battleCollider;
        private IDamageHandler _damageHandler;
        private IAttacker _attacker;
        private Monster_UUID _uuid;
        private Collider2D _coll;
        private SpriteRenderer _renderer;
        private bool _killed;
        
        public void Awake()
        {
            _uuid = GetComponent<Monster_UUID>();
            _battleCollider = GetComponentInChildren<IBattleCollider>();
            // The battle manager is taken from a parent and is handed only to the attacker.
            var battleManager = GetComponentInParent<IBattleManager>();
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            _attacker = GetComponentInChildren<IAttacker>();
            _coll = GetComponentInChildren<Collider2D>();
            _renderer = GetComponentInChildren<SpriteRenderer>();
            
            _attacker.Init( battleManager, transform );
            _damageHandler.Init( transform );
            _battleCollider.Init( this, null, Group.Neutral );
        }

        public void GetHit(DamageDetails damage)
        {
            if( _uuid.WasKilled() )
            {
                return;
            }
            _damageHandler.GetHit();
            _attacker.Attack( Vector2.zero);
            // Raises the sprite's sorting order to 1 so it draws over sprites with a lower order
            // after it explodes.
            _renderer.sortingOrder = 1;
            _uuid.SaveKill();
            _coll.gameObject.SetActive( false );
        }
    }
}
