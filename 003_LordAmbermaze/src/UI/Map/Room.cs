using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Level;
using LordAmbermaze.UI.Admin;
using UnityEngine;

namespace LordAmbermaze.UI.Map
{
    /// <summary>
    /// One room of the world map, bound to a room scene of the current level. It is visible once
    /// the room has been opened (or with the full-map option), and reports the marks and locks the
    /// level's marks config gives it.
    /// </summary>
    public class Room : MonoBehaviour
    {
        [SerializeField] private int _sceneId;

        private RoomData Data => LevelManager.Instance.GetRoomDataBySceneId(_sceneId);
        private RoomMark Marks => LevelManager.Instance.MarksConfig.GetMarkInfo(Data);

        public bool IsVisible()
        {
            var levelManager = LevelManager.Instance;
            var openedKey = $"P::biom-{levelManager.CurBiom}level-{levelManager.CurLevel}-pos-{Data.Pos}";
            return new BaseCondition(StorageType.Prefs, openedKey, 1).Test() || AdminSettings.ShouldShowFullMap();
        }

        /// <summary>
        /// Only shown marks count; a cleared mark counts only when includeCleared is set.
        /// </summary>
        public bool Contains(MarkType markType, bool includeCleared)
        {
            var marks = Marks?.MarksInfo;
            return marks != null && marks.Any(markInfo => markInfo.MarkType == markType &&
                                                          markInfo.IsShowed() &&
                                                          (includeCleared || !markInfo.IsCleared()));
        }

        /// <summary>
        /// LockType.none is no lock, so no room contains it.
        /// </summary>
        public bool ContainsLock(LockType lockType)
        {
            var locks = Marks?.RoomLocks;
            return lockType != LockType.none && locks != null && locks.Any(roomLock => roomLock.LockType == lockType);
        }
    }
}
