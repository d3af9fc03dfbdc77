/*
 * Asset holding mark data for rooms; GetMarkInfo returns the first entry whose SceneId matches the
 * room, or null. HaveRoomMark reports whether the room has a pending mark of the given type: false
 * with no entry, marks or match, true when that mark has no clear conditions, otherwise true only
 * while they fail.
 */
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Level
{
    [CreateAssetMenu(fileName = "MarksConfig", menuName = "ScriptableObjects/MarksConfig", order = 1)]
    public class MarksConfig : ScriptableObject
    {
        public RoomMark[] Data;

        public RoomMark GetMarkInfo(RoomData roomData)
        {
            foreach (var roomMark in Data)
                if (roomMark.SceneId == roomData.SceneId)
                    return roomMark;

            return null;
        }

        internal bool HaveRoomMark(RoomData roomData, MarkType markType)
        {
            var marks = GetMarkInfo(roomData)?.MarksInfo;
            if (marks == null)
                return false;
            
            if (marks.Length == 0)
                return false;

            // Only the first mark of that type counts; later ones of the same type are ignored.
            var markInfo = marks.FirstOrDefault(markInfo_ => markInfo_.MarkType == markType);
            if (markInfo == null)
                return false;

            if (markInfo.ClearConditions == null)
                return true;

            if (markInfo.ClearConditions.Length == 0)
                return true;

            return !Core.Condition.Test(markInfo.ClearConditions);
        }
    }
}
