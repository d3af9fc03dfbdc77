/*
 * Runs a crystal switch that, when struck, flips every IActivatable under the same parent, this
 * button included. Each one toggles its own _active state at most once per turn, because
 * SetActivate clears _couldUpdate and only the TurnFinished event sets it again. A button set
 * active in the scene fires a hit on itself 0.1 seconds after Init, so its crystals are toggled at
 * the start.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.Damage;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.DamageHandler.Logic;
using LordAmbermaze.Sounds;
using UnityEngine;
using Utils = WELSANIA.Core.Utils;

namespace LordAmbermaze.Obstacles
{
    public class CrystalButton : MonoBehaviour, IObstacle, IActivatable
    {
        private bool _couldUpdate = true;
        private IActivatable[] _crystals;
        private IBattleCollider _collider;
        private IDamageable _damageable;
        private IHealth _health;
        private AnimStateDamageHandler _damageHandler;
        private Sounds.Sounds _sounds;
        
        [SerializeField] private bool _active;

        public bool Init(IBattleManager battleManager)
        {
            _sounds = GetComponentInChildren<Sounds.Sounds>();
            _health?.Init(transform);
            // Collected from the parent's children, so the array holds the sibling crystals and
            // this button itself.
            _crystals = transform.parent.GetComponentsInChildren<IActivatable>();
            _damageHandler = GetComponentInChildren<AnimStateDamageHandler>();
            _damageHandler.Init(transform);
            _damageHandler.active = false;
            
            _damageable = new Damageable( null, null, Hit);
            _collider = GetComponentInChildren<IBattleCollider>();
            _collider.Init( _damageable, null, Group.Neutral );

            if( _active )
            {
                Utils.SetTimeOut( () => { _damageable.GetHit( new DamageDetails()); }, 0.1f );
            }
            
            return true;
        }

        private void OnEnable()
        {
            EventManager.StartListening( EventList.TurnFinished, TurnFinished );
        }

        private void OnDisable() 
        {
            EventManager.StopListening( EventList.TurnFinished, TurnFinished );
        }

        private void TurnFinished()
        {
            _couldUpdate = true;
        }

        private void Hit(DamageDetails damageDetails)
        {
            // The sound is chosen from the state before toggling: an active button plays the
            // deactivate sound.
            SoundManager.PlaySound( _active ? SoundType.Rock_Crystal_Deactivate : SoundType.Rock_Crystal_Activate);
            Activate();
        }

        private void Activate()
        {
            // Read once before the loop because SetActivate on this button flips _active partway
            // through; without the copy, crystals after it in the array would get the opposite
            // value.
            var couldActivate = _active;
            foreach( var crystal in _crystals )
            {
                crystal.SetActivate( ! couldActivate );
            }
        }
        
        public void SetActivate( bool activate )
        {
            // Whatever activate holds, each accepted call toggles _active, and a second call in
            // the same turn is dropped here.
            if( ! _couldUpdate )
            {
                return;
            }
            _damageHandler.GetHit();
            _couldUpdate = false;
            _active = ! _active;
        }
    }
}
