using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using UnityEngine;

namespace LordAmbermaze.Player.State
{
    /// <summary>
    /// Session-wide game state: the player's systems, the current room's battleground and hero, and
    /// the room-transition state that is kept in the save data.
    /// </summary>
    public static class GameMaster
    {
        private static PlayerSystem _playerSystem;
        private static Vector2 _scenePos;
        private static bool _gatesOpened;
        private static SceneTransitionType _lastTransitionType;
        private static float _playedTime;
        private static float _playedTimeFrom;

        public static int exitToId;
        public static int exitFromId;

        static GameMaster()
        {
            UpdateFromSaveFile();
        }

        public static PlayerSystem PlayerSystem => _playerSystem ??= new PlayerSystem();
        public static IBattleGround BattleGround { get; set; }
        public static MainCharacter MainCharacter { get; set; }
        public static bool Dead { get; set; }

        /// <summary>
        /// Game speed; animation times are divided by it.
        /// </summary>
        public static float TimeScale { get; set; } = 1f;

        /// <summary>
        /// Size of one room on the map; a room's world position is ScenePos times this.
        /// </summary>
        public static Vector2 ScenesDeltaPos { get; set; } = new Vector2(19.28f, 12.42f);

        public static Vector2 LastLocalPosition { get; private set; }
        public static Vector2 LastTransitionDirection { get; private set; }
        public static float PrologueResultTime { get; private set; }

        public static Vector2 ScenePos
        {
            get => _scenePos;
            set
            {
                _scenePos = value;
                Save();
            }
        }

        public static bool GatesOpened
        {
            get => _gatesOpened;
            set
            {
                _gatesOpened = value;
                Save();
            }
        }

        public static SceneTransitionType LastTransitionType
        {
            get => _lastTransitionType;
            set
            {
                _lastTransitionType = value;
                Save();
            }
        }

        /// <summary>
        /// Play time of the save plus the time since it was read.
        /// </summary>
        private static float PlayedTime => _playedTime + Time.unscaledTime - _playedTimeFrom;

        /// <summary>
        /// The hero arrives at teleportPos instead of walking in from a side.
        /// </summary>
        public static void SetTeleportTransition(Vector2Int teleportPos)
        {
            LastLocalPosition = teleportPos;
            LastTransitionDirection = Vector2.zero;
            Save();
        }

        /// <summary>
        /// The hero walks in from a side: the walk out left him on localCell of the next room, and he
        /// steps on in direction.
        /// </summary>
        public static void SetMoveTransition(Vector2Int localCell, Vector2 direction)
        {
            LastLocalPosition = localCell;
            LastTransitionDirection = direction;
            Save();
        }

        public static void SetPrologueResultTime()
        {
            PrologueResultTime = LevelTimer.CurTime;
        }

        public static void UpdateFromSaveFile()
        {
            var data = Storage.Instance.DataS;
            _scenePos = data.scenePos;
            _gatesOpened = data.gatesOpened;
            _lastTransitionType = (SceneTransitionType)data.lastTransitionType;
            exitFromId = data.exitFromId;
            LastLocalPosition = data.lastLocalPosition;
            LastTransitionDirection = data.lastTransitionDirection;
            _playedTime = data.playedTime;
            _playedTimeFrom = Time.unscaledTime;
        }

        private static void Save()
        {
            Storage.Instance.SaveGameMaster(LastLocalPosition, LastTransitionDirection, _scenePos, _gatesOpened,
                (int)_lastTransitionType, PlayedTime, exitFromId);
        }
    }
}
