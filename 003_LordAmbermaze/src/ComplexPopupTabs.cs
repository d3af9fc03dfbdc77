/*
 * Moves the highlight from the manager's current window to the window GetNextWindow returns for
 * delta.
 */
using UnityEngine;
using AZ;
using LordAmbermaze;

namespace LordAmbermaze
{
    class ComplexPopupTabs
    {
        ComplexWindow _manager;
        public ComplexPopupTabs(ComplexWindow manager)
        {
            _manager = manager;
        }
        internal void MakeTransition(int delta)
        {
            // Off goes before on, so if both are the same object it stays highlighted.
            _manager.CurrentWindow.highlightObj.SetActive(false);
            _manager.GetNextWindow(delta).highlightObj.SetActive(true);
        }
    }
}
