using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
    /// <summary>
    /// A door's lock: open while all its conditions hold (a lock without conditions is open).
    /// </summary>
    public class DoorLock : MonoBehaviour
    {
        [SerializeField] private Condition[] _conditions;

        public bool Opened => Condition.Test(_conditions);
    }
}
