/*
 * A 2D trigger that invokes its UnityEvent the first time a Player-tagged collider enters. It uses
 * the UUID base's record to ignore later entries.
 */
using LordAmbermaze.Level;
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core.UUID;

namespace LordAmbermaze.UI.Tutor
{

    public class TutorActivatorOnTrigger : UUID {

        [SerializeField] UnityEvent _event;
        
        private void OnTriggerEnter2D(Collider2D collider)
        {
            // Colliders with any other tag are ignored and do not use up the trigger.
            if(!collider.tag.Equals("Player")) 
            {
                return;
            }
            
            if(used_id())
            {
                return;
            }
            // The id is saved before the event runs, so the trigger counts as used even if a
            // listener fails.
            save_id();
            
            _event?.Invoke();
        }

    }
}
