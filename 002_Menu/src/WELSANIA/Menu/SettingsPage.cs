using UnityEngine;
using UnityEngine.Events;

namespace WELSANIA.Menu
{
    /// <summary>
    /// One page of the settings menu: its items in selection order and the event raised when the
    /// page is shown.
    /// </summary>
    public class SettingsPage : MonoBehaviour
    {
        public SettingsPages page;
        public SettingsMenuItem[] items;
        public UnityEvent event_;
        /// <summary>
        /// The page's layout group; the manager switches it off while the selection changes.
        /// </summary>
        public Behaviour rect;
    }
}
