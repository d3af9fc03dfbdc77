using System;
using System.Linq;
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Music;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using LordAmbermaze.ScenesManagement;
using LordAmbermaze.UI.Admin;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LordAmbermaze.Level
{
    /// <summary>
    /// The running level: its biome, level and the room the hero is in. Rooms are loaded through the
    /// ScenesManager, recorded in the save store and announced with RoomChanged, RoomDanger,
    /// GatesChanged, SceneLoaded and LevelStartTransitionFinished.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        public static LevelManager Instance { get; private set; }

        [SerializeField] private GameBiomsConfig _gameBiomsConfig;
        [SerializeField] private ScenesManager _scenesManager;
        /// <summary>
        /// Where a fresh run of this scene's mode begins; it starts in the room at grid cell (0, 0).
        /// </summary>
        [SerializeField] private int _startBiom;
        [SerializeField] private int _startLevel;

        private LevelConfig _levelConfig;
        private RoomData _room;

        public int CurBiom { get; private set; }
        public int CurLevel { get; private set; }
        public int CurRoom => _room?.SceneId ?? -1;
        private Vector2Int CurRoomPos => _room?.Pos ?? Vector2Int.zero;

        public RoomPosition CurRoomPosition => new RoomPosition(CurBiom, CurLevel, new Vector2(CurRoomPos.x, CurRoomPos.y));

        /// <summary>
        /// Storage key prefix of the current room, e.g. "biom-0level-1-pos-(2, -1)".
        /// </summary>
        public string RoomRewardStr => $"biom-{CurBiom}level-{CurLevel}-pos-{CurRoomPos}";

        public MarksConfig MarksConfig => _levelConfig?.MarksConfig;

        public LevelConfig LevelConfig => _levelConfig;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public RoomData GetRoomDataBySceneId(int sceneId) => _levelConfig?.Data.FirstOrDefault(room => room.SceneId == sceneId);

        public RoomData GetRoomDataByPos(Vector2Int pos) => _levelConfig?.Data.FirstOrDefault(room => room.Pos == pos);

        public RoomLink[] GetCurRoomLinks() => _room?.RoomsLinks;

        public bool HaveRoomMark(RoomData roomData, MarkType markType)
        {
            return roomData != null && MarksConfig != null && MarksConfig.HaveRoomMark(roomData, markType);
        }

        public bool HaveCurRoomMark(MarkType markType) => HaveRoomMark(_room, markType);

        /// <summary>
        /// Runs the game held by the save store: a fresh store begins at the start level, a loaded
        /// one goes on in its saved room. The admin panel's custom level starts a fresh run there.
        /// </summary>
        public void StartNew()
        {
            AdminSettings.IsPrologue = false;
            if (AdminSettings.LoadCustomLevel)
            {
                Storage.Instance.StartFromMiddle();
                GameMaster.UpdateFromSaveFile();
                StartLevel(AdminSettings.BiomNum, AdminSettings.LevelNum, AdminSettings.RoomScene, Vector2Int.zero, true);
                return;
            }

            GameMaster.UpdateFromSaveFile();
            var data = Storage.Instance.DataS;
            if (data.roomId < 0)
                StartLevel(_startBiom, _startLevel, -1, Vector2Int.zero, true);
            else
                StartLevel(data.CurBiom, data.CurLevel, data.roomId, ((Vector2)data.roomPos).ToInt2(), false);
        }

        public void StartNewPrologue()
        {
            AdminSettings.IsPrologue = true;
            StartFresh();
        }

        public void StartNewLava()
        {
            AdminSettings.IsPrologue = false;
            StartFresh();
        }

        /// <summary>
        /// Goes on with the current run in another level, entering it in room sceneId.
        /// </summary>
        public void StartNewComicsScene(int islandId, int locationId, int sceneId)
        {
            AdminSettings.IsPrologue = false;
            StartLevel(islandId, locationId, sceneId, Vector2Int.zero, true);
        }

        /// <summary>
        /// biomId -1 keeps the current biome.
        /// </summary>
        public void LoadLevelConfig(Vector2Int pos, int levelId, int biomId)
        {
            StartLevel(biomId < 0 ? CurBiom : biomId, levelId, -1, pos, true);
        }

        public void GateTransition(Vector2Int delta)
        {
            var room = GetRoomDataByPos(CurRoomPos + delta);
            if (room == null)
            {
                Debug.LogError($"No room at {CurRoomPos + delta} in level {CurBiom}:{CurLevel}");
                return;
            }

            EventManager.TriggerEvent(EventList.StartRoomTransition);
            // The walk out ends one cell on from the hero's cell, here given as a cell of the next room.
            var walkEnd = GameMaster.MainCharacter.CurrentPos + delta - Vector2.Scale(room.Pos, GameMaster.ScenesDeltaPos);
            GameMaster.SetMoveTransition(walkEnd.ToVector2Int(), delta);
            SwitchRoom(room, PlaceHero);
        }

        public void InstantTeleport(Vector2Int pos)
        {
            var room = GetRoomDataByPos(pos);
            if (room == null)
            {
                Debug.LogError($"No room at {pos} in level {CurBiom}:{CurLevel}");
                return;
            }

            SwitchRoom(room, GameMaster.LastTransitionType == SceneTransitionType.Cave ? PlaceHeroAtCave : null);
        }

        public void StartComics(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }

        public void FinishDemo()
        {
            ScenesManager.StartDemoFinish();
        }

        public void FinishPrologue()
        {
            AdminSettings.IsPrologue = false;
            ScenesManager.FinishGame();
        }

        public void SaveCheckPoint()
        {
            Storage.Instance.SaveRoomPos(new Vector2(CurRoomPos.x, CurRoomPos.y), CurLevel, CurBiom, CurRoom);
        }

        /// <summary>
        /// Takes the level and room of the store after it was rolled back to the checkpoint.
        /// </summary>
        public void LooseProgressToCheckpoint()
        {
            TakeRoomFromStorage();
        }

        /// <summary>
        /// Loads again the room the save store holds and calls onDone once it is loaded.
        /// </summary>
        public void RestartRoom(Action onDone)
        {
            TakeRoomFromStorage();
            EnterRoom(_room, onDone);
        }

        private void StartFresh()
        {
            Storage.Instance.StartNew();
            GameMaster.UpdateFromSaveFile();
            StartLevel(_startBiom, _startLevel, -1, Vector2Int.zero, true);
        }

        /// <summary>
        /// Enters the level in room sceneId, or in the room at pos when there is no such room. A new
        /// level loses the previous level's progress, restarts the level clock and saves a checkpoint
        /// in its first room.
        /// </summary>
        private void StartLevel(int biomId, int levelId, int sceneId, Vector2Int pos, bool newLevel)
        {
            if (!SelectLevel(biomId, levelId))
                return;

            var room = GetRoomDataBySceneId(sceneId) ?? GetRoomDataByPos(pos);
            if (room == null)
            {
                Debug.LogError($"Level {biomId}:{levelId} has no room {sceneId} or room at {pos}");
                return;
            }

            var storage = Storage.Instance;
            if (newLevel)
            {
                storage.LooseLevelProgress();
                storage.DeathBagOnSwitchRoom();
                LevelTimer.RestartTimer();
            }
            else
            {
                LevelTimer.RestartTimer(storage.DataS.LevelPlayTime);
            }

            EnterRoom(room, () =>
            {
                if (newLevel)
                    storage.SaveCheckpoint();
                var music = FindObjectOfType<LevelMusicStarter>();
                if (music != null)
                    music.TryStartMusic(CurBiom, CurLevel);
            });
        }

        private bool SelectLevel(int biomId, int levelId)
        {
            var level = _gameBiomsConfig.Bioms
                .Where(biom => biom.BiomId == biomId)
                .SelectMany(biom => biom.Levels)
                .FirstOrDefault(levelConfig => levelConfig.LevelId == levelId);
            if (level == null)
            {
                Debug.LogError($"No level {levelId} in biome {biomId}");
                return false;
            }

            _levelConfig = level;
            CurBiom = biomId;
            CurLevel = levelId;
            GameMaster.ScenesDeltaPos = level.ScenesDeltaPos;
            return true;
        }

        private void TakeRoomFromStorage()
        {
            var data = Storage.Instance.DataS;
            if ((data.CurBiom != CurBiom || data.CurLevel != CurLevel) && !SelectLevel(data.CurBiom, data.CurLevel))
                return;

            _room = GetRoomDataBySceneId(data.roomId) ?? GetRoomDataByPos(((Vector2)data.roomPos).ToInt2()) ?? _room;
        }

        /// <summary>
        /// The full save keeps the room being left, so a death without a checkpoint return goes
        /// back there.
        /// </summary>
        private void SwitchRoom(RoomData room, Action onEntered)
        {
            Storage.Instance.Autosave();
            Storage.Instance.DeathBagOnSwitchRoom();
            EnterRoom(room, onEntered);
        }

        /// <summary>
        /// Puts the entering hero on the cell LastLocalPosition, one LastTransitionDirection step on:
        /// after a gate, one cell inside the gate he came through.
        /// </summary>
        private static void PlaceHero()
        {
            var cell = (GameMaster.LastLocalPosition + GameMaster.LastTransitionDirection).ToInt2();
            FindObjectOfType<MainCharacter>().transform.localPosition = cell.ToPosition();
        }

        /// <summary>
        /// After a fall or rise the hero steps out of the room's cave whose id is exitToId; a room
        /// without it keeps him at its own spawn.
        /// </summary>
        private static void PlaceHeroAtCave()
        {
            var cave = FindObjectsOfType<CavePortal>().FirstOrDefault(cell => cell.GetId == GameMaster.exitToId);
            if (cave == null)
                return;
            GameMaster.SetTeleportTransition((cave.GetPos + cave.ExitDirection).ToVector2Int());
            PlaceHero();
        }

        private void EnterRoom(RoomData room, Action onEntered)
        {
            _room = room;
            // The room counts as opened on the map (UI/Map/Room reads this key).
            new BaseReward(StorageType.Prefs, "P::" + RoomRewardStr).Claim();
            var pos = new Vector2(room.Pos.x, room.Pos.y);
            GameMaster.ScenePos = pos;
            Storage.Instance.SaveRoomPos(pos, CurLevel, CurBiom, room.SceneId);

            _scenesManager.LoadRoom(room.SceneId, () =>
            {
                EventManager.TriggerEvent(EventList.RoomChanged);
                if (room.Danger)
                    EventManager.TriggerEvent(EventList.RoomDanger);
                EventManager.TriggerEvent(EventList.GatesChanged);
                EventManager.TriggerEvent(EventList.SceneLoaded);
                onEntered?.Invoke();
                EventManager.TriggerEvent(EventList.LevelStartTransitionFinished);
            });
        }
    }
}
