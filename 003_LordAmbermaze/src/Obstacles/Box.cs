/*
 * Sets up a breakable obstacle that occupies tiles on the battle grid and hides itself at once if
 * its id was already saved as killed. Init gathers child components and builds a Damageable with
 * Hit, Death and OnDeathFinish callbacks, and the collider forwards hits to it. Death fires child
 * on-death events, leaves the battle manager and saves the kill, and OnDeathFinish then hides the
 * object once.
 */
using System.Collections.Generic;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler.Logic;
using LordAmbermaze.Monsters;
using LordAmbermaze.Sounds;
using UnityEngine;
using Utils = WELSANIA.Core.Utils;

namespace LordAmbermaze.Obstacles
{
    public class Box : MonoBehaviour, IObstacle, ITileObject
    {
        private ICharacterEngine _characterEngine;
        private IBattleCollider _collider;
        private IDamageHandler _damageHandler;
        private IDamageable _damageable;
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
        
        /// <summary>
        /// Returns false after hiding the object when the kill was saved earlier, so a box
        /// destroyed before does not come back; otherwise it finds its parts, initialises them with
        /// this transform and returns true.
        /// </summary>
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
            _damageable = new Damageable( _health, _damageHandler, Hit, Death, OnDeathFinish );
            _collider.Init( _damageable, null, Group.None );
            
            return true;
        }

        /// <summary>
        /// Rebuilds one shared list on every call, with one entry per body cell at zero offset, so
        /// a result a caller keeps changes when this runs again.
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
        
        private void Hit( Damage.DamageDetails damageDetails )
        {
            _sounds.PlaySound( Sounds.EventType.Hit );
        }

        private void Death()
        {
            CallOnDeathEvents();
            Unregister();
            // Saving the kill here is what makes a later Init deactivate this box.
            _uuid.SaveKill();
            _sounds.PlaySound( Sounds.EventType.Death );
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
            // OnDeathFinish can be reached more than once; the flag makes only the first call hide
            // the object.
            if( _destroyed )
            {
                return;
            }
            
            // Unity's overloaded comparison treats a destroyed object as null, so the hide is
            // skipped in that case.
            if( transform.gameObject != null )
            {
                _destroyed = true;
                transform.gameObject.SetActive( false );
            }
        }
    }
}
