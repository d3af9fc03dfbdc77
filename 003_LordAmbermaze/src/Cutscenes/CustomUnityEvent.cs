/*
 * Wraps one UnityEvent in a serializable class for inspector-edited fields.
 */
using UnityEngine.Events;

namespace LordAmbermaze.Cutscenes
{
    [System.Serializable]
    public class CustomUnityEvent
    {
        public UnityEvent event_;
    }
}
