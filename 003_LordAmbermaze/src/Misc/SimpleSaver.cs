/*
 * Persists an action by id: Do saves the id and then fires the action event, and Start fires the
 * saved event when that id was already used.
 */
using WELSANIA.Core.UUID;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Misc
{
    public class SimpleSaver : UUID
    {
        [SerializeField] private UnityEvent _savedEvent;
        [SerializeField] private UnityEvent _actionEvent;

        void Start()
        {
            if (used_id())
                _savedEvent?.Invoke();
        }

        public void Do()
        {
            save_id();

            _actionEvent?.Invoke();
        }
    }
}
