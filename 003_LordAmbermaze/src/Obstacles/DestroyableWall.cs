/*
 * Runs a breakable wall tile on the battle grid that can be destroyed by hits or by an outside
 * call to CustomDeath. Init hides the wall and returns false when its id was saved as killed;
 * otherwise it wires a Damageable whose Death and OnDeathFinish callbacks drive the teardown.
 * Death first tells IDestroyConnector components that the battleground reports at the wall's
 * position to destroy themselves, then fires child on-death events, unregisters, saves the kill
 * and plays the death sound. OnDeathFinish hides the wall and removes it from the battleground's
 * obstacles, once.
 */
using System.Collections.Generic;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Monsters;
using LordAmbermaze.Sounds;
using UnityEngine;
using Utils = WELSANIA.Core.Utils;

namespace LordAmbermaze.Obstacles
{
    public class DestroyableWall : MonoBehaviour, IObstacle, ITileObject
    {
        private ICharacterEngine _characterEngine;
        private IBattleCollider _collider;
        private IDamageHandler _damageHandler;
        private DamageHandler.Logic.Damageable _damageable;
        private IBodyTiles _bodyTiles;
        private IHealth _health;
        private IMoveConnector _moveConnector;

        private IBattleManager _battleManager;
        private Monster_UUID _uuid;
        private Sounds.Sounds _sounds;
        private bool _destroyed;
        
        private SlotType _slotType = SlotType.Obstacle;
        private readonly List<TileData> _ownTilesData = new List<TileData>();

        private void Unregister()
        {
            _battleManager.Unregister( this );
        }
        
        public bool Init( IBattleManager battleManager )
        {
            _uuid = GetComponent<Monster_UUID>();
            if( _uuid.WasKilled())
            {
                return Deactivate();
            }
            
            _battleManager = battleManager;
            
            _bodyTiles = GetComponentInChildren<IBodyTiles>();

            _collider = GetComponentInChildren<IBattleCollider>();
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            _health = GetComponentInChildren<IHealth>();
            
            _sounds = GetComponentInChildren<Sounds.Sounds>();
            _moveConnector = GetComponentInChildren<IMoveConnector>();

            _damageHandler.Init(transform);
            _health?.Init(transform);
            
            _damageable = new DamageHandler.Logic.Damageable( _health, _damageHandler, Hit, Death, OnDeathFinish );
            _collider.Init( _damageable, null, Group.Neutral );
            
            return true;
        }

        /// <summary>
        /// Lets other code kill the wall through its Damageable instead of by dealing damage.
        /// </summary>
        public void CustomDeath()
        {
            _damageable.Death();
        }
        
        /// <summary>
        /// Clears and refills one reused list per call, with one entry per body cell at zero
        /// offset, each carrying the wall's collider.
        /// </summary>
        public IEnumerable<TileData> GetTilesData()
        {
            _ownTilesData.Clear();
            foreach( var cell in _bodyTiles.GetMoveCells( Vector2.zero ) )
            {
                _ownTilesData.Add( new TileData( cell, null, _slotType, _collider ));
            }
            return _ownTilesData;
        }

        private bool Deactivate()
        {
            gameObject.SetActive( false );
            return false;
        }
        
        private void Hit(Damage.DamageDetails damageDetails)
        {
           _sounds.PlaySound( Sounds.EventType.Hit );
        }

        private void Death()
        {
            ConnectedDeath();
            CallOnDeathEvents();
            Unregister();
            _uuid.SaveKill();
            _sounds.PlaySound( Sounds.EventType.Death );
        }

        private void ConnectedDeath()
        {
            // Looked up by the wall's world position, so only connectors the battleground reports
            // at that spot are destroyed with it.
            foreach( var connectedDestroy in _battleManager.BattleGround.CheckComponents<IDestroyConnector>( transform.position ))
            {
                connectedDestroy.OnCustomDestroy();
            }
        }

        private void CallOnDeathEvents()
        {
            foreach( var events in transform.GetComponentsInChildren<IHaveOnDeathEvent>() )
            {
                events.OnDeathEvent();
            }
        }

        private void OnDeathFinish()
        {
            // Guarded so repeated calls hide the wall and remove it from the battleground only
            // once.
            if( _destroyed )
            {
                return;
            }
            
            if( transform.gameObject != null )
            {
                _destroyed = true;
                transform.gameObject.SetActive( false );
                _battleManager.BattleGround.RemoveObstacle( this );
            }
        }
    }
}
