/*
 * A save indicator that flashes on OnGoToMenu instead of the checkpoint save event.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze
{
    public class MenuSaveIndicator : SaveIndicator
    {
        protected override string EventName => EventList.OnGoToMenu;
    }
}
