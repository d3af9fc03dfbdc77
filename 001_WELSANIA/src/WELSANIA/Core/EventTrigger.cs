/*
 * Exposes EventManager.TriggerEvent as an instance method on a scene component.
 */
using UnityEngine;

namespace WELSANIA.Core
{
    public class EventTrigger : MonoBehaviour
    {
        public void TriggerEvent(string eventName)
        {
            EventManager.TriggerEvent(eventName);
        }
    }
}
