using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.UI.Map
{
    /// <summary>
    /// Owner of the world map's rooms (the Room objects under it) and of the surface/caves switch,
    /// which ToggleCaves flips; also of the mini-map, which follows the entered room and slides away while the
    /// window is open, and of the portal list, shown in the open window while the hero stands on an active portal.
    /// </summary>
    public class MapManager : MonoBehaviour
    {
        public static MapManager Instance;
        public static bool cavesShowed;

        public IEnumerable<Room> _rooms;

        [SerializeField] private MapList _mapList;
        [SerializeField] private Transform _miniMapTransform;
        [SerializeField] private Transform _miniMapAnim;

        private MiniMap _miniMap;
        private bool _onPortal;

        private void Awake()
        {
            Instance = this;
            _rooms = GetComponentsInChildren<Room>(true);
            EventManager.StartListening(EventList.ToggleCaves, ToggleCaves);
        }

        private void Start()
        {
            _miniMap = new MiniMap(LevelManager.Instance.LevelConfig, _miniMapTransform, _miniMapAnim);
            // The first room may have been entered before this scene loaded.
            OnRoomChanged();
            if (_mapList != null)
                _mapList.Init(TravelToPortal, pos => { });
            EventManager.StartListening(EventList.RoomChanged, OnRoomChanged);
            EventManager.StartListening(EventList.MapOpen, OnMapOpen);
            EventManager.StartListening(EventList.MapClose, OnMapClose);
            EventManager.StartListening(EventList.TeleportEnter, OnTeleportEnter);
            EventManager.StartListening(EventList.TeleportExit, OnTeleportExit);
        }

        private void Update()
        {
            if (_mapList != null)
                _mapList.HandleInput();
        }

        private void OnDestroy()
        {
            EventManager.StopListening(EventList.ToggleCaves, ToggleCaves);
            EventManager.StopListening(EventList.RoomChanged, OnRoomChanged);
            EventManager.StopListening(EventList.MapOpen, OnMapOpen);
            EventManager.StopListening(EventList.MapClose, OnMapClose);
            EventManager.StopListening(EventList.TeleportEnter, OnTeleportEnter);
            EventManager.StopListening(EventList.TeleportExit, OnTeleportExit);
            if (Instance == this) Instance = null;
        }

        private void ToggleCaves()
        {
            cavesShowed = !cavesShowed;
        }

        private void OnRoomChanged() => _miniMap.SetPos(GameMaster.ScenePos);

        private void OnTeleportEnter() => _onPortal = true;

        private void OnTeleportExit() => _onPortal = false;

        private void OnMapOpen()
        {
            _miniMap.OnMapOpen(true);
            if (_onPortal && _mapList != null)
                _mapList.Activate();
        }

        private void OnMapClose()
        {
            _miniMap.OnMapOpen(false);
            if (_mapList != null)
                _mapList.Deactivate();
        }

        /// <summary>
        /// The portal travel: the departure from the portal under the hero, then the room at pos.
        /// </summary>
        private void TravelToPortal(Vector2Int pos)
        {
            GameMaster.LastTransitionType = SceneTransitionType.Teleport;
            TeleportConnector.Instance.PlayTeleportDepature(() => LevelManager.Instance.InstantTeleport(pos));
        }
    }
}
