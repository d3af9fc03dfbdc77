/*
 * Groups the CactusShield children so the whole wall turns on or off at once and reports its state
 * through Active.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class CactusWall : MonoBehaviour
    {
        public bool Active { get; private set; }

        private CactusShield[] shields;

        private void Awake()
        {
            // Children are collected once; shields added later are not switched.
            shields = GetComponentsInChildren<CactusShield>();
        }

        public void Activate()
        {
            Active = true;
            foreach (CactusShield shield in shields)
            {
                shield.Activate();
            }
        }

        public void Deactivate()
        {
            Active = false;
            foreach (CactusShield shield in shields)
            {
                shield.Deactivate();
            }
        }
    }
}
