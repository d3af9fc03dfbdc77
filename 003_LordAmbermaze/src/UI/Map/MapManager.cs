using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.UI.Map
{
    /// <summary>
    /// Owner of the world map's rooms (the Room objects under it) and of the surface/caves switch,
    /// which ToggleCaves flips.
    /// </summary>
    public class MapManager : MonoBehaviour
    {
        public static MapManager Instance;
        public static bool cavesShowed;

        public IEnumerable<Room> _rooms;

        private void Awake()
        {
            Instance = this;
            _rooms = GetComponentsInChildren<Room>(true);
            EventManager.StartListening(EventList.ToggleCaves, ToggleCaves);
        }

        private void OnDestroy()
        {
            EventManager.StopListening(EventList.ToggleCaves, ToggleCaves);
            if (Instance == this) Instance = null;
        }

        private void ToggleCaves()
        {
            cavesShowed = !cavesShowed;
        }
    }
}
