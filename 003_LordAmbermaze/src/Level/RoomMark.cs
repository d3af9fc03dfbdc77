/*
 * Per-scene mark data: the scene id, its marks, room locks and full-clear conditions. ContainsMark
 * is true when any mark of the given type is shown and not yet cleared, and it expects MarksInfo
 * to be non-null.
 */
using System;
using System.Linq;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Level
{
    [Serializable]
    public class RoomMark
    {
        public int SceneId;
        public MarkInfo[] MarksInfo;
        public RoomLock[] RoomLocks;
        public Condition[] FullClearConditions;

        public RoomMark(int sceneId, MarkInfo[] marksInfo, RoomLock[] roomLocks, Condition[] fullClearConditions)
        {
            SceneId = sceneId;
            MarksInfo = marksInfo;
            RoomLocks = roomLocks;
            FullClearConditions = fullClearConditions;
        }
        
        public bool ContainsMark(MarkType markType)
        {
            return MarksInfo.Any(markInfo => markInfo.IsShowed() &&
                                             !markInfo.IsCleared() &&
                                             markInfo.MarkType == markType);
        }
    }
}
