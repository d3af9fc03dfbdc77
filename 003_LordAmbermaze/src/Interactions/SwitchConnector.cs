/*
 * Forwards every IInteractable member to the Switch found among its parents, so interacting with
 * this object acts on that switch.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
    public class SwitchConnector : MonoBehaviour, IInteractable
    {
        private Switch _switcher;

        private void Awake()
        {
            _switcher = GetComponentInParent<Switch>();
        }
        
        /// <summary>
        /// All these members need Awake to have found a parent Switch.
        /// </summary>
        public InteractibleType InteractType => _switcher.InteractType;
        public Vector2 Pos => _switcher.Pos;
        public bool Available => _switcher.Available;
        public void Activate()
        {
            _switcher.Activate();
        }
    }
}
