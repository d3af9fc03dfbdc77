/*
 * Global event hub keyed by string: each name lazily gets one UnityEvent, listeners are added to
 * or removed from it, and triggering the name invokes every listener on it. Stopping or triggering
 * a name nobody has registered does nothing.
 */
using System.Collections.Generic;

using UnityEngine.Events;

namespace WELSANIA.Core
{
    public static class EventManager
    {
        private static readonly Dictionary<string, UnityEvent> EventDictionary = new Dictionary<string, UnityEvent>();

        public static void StartListening(string eventName, UnityAction listener)
        {
            if (EventDictionary.TryGetValue(eventName, out UnityEvent thisEvent))
            {
                thisEvent.AddListener(listener);
                return;
            }

            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            EventDictionary.Add(eventName, thisEvent);
        }

        public static void StopListening(string eventName, UnityAction listener)
        {
            // Removing a listener leaves the UnityEvent in the dictionary even when it is empty,
            // so a later StartListening reuses it.
            if (EventDictionary.TryGetValue(eventName, out UnityEvent thisEvent))
                thisEvent.RemoveListener(listener);
        }

        public static void TriggerEvent(string eventName)
        {
            if (EventDictionary.TryGetValue(eventName, out UnityEvent thisEvent))
                thisEvent.Invoke();
        }
    }
}
