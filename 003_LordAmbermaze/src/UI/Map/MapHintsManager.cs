/*
 * Shows or hides the map's hint objects according to which mark and lock types occur in the rooms
 * that are visible when the map opens. OnOpen collects every hint, filters the rooms, builds sets
 * of the types present and turns each hint on or off.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LordAmbermaze.Level;

namespace LordAmbermaze.UI.Map
{
    public class MapHintsManager : MonoBehaviour
    {
        private HintElement[] hintElements;
        private IEnumerable<Room> visibleRooms;

        public void OnOpen()
        {
            // Passing true also finds inactive children, so a hint hidden on an earlier open can
            // be shown again.
            hintElements = GetComponentsInChildren<HintElement>(true);
            UpdateVisiblerooms();

            HashSet<MarkType> visibleMarkTypes = GetVisibleMarks().ToHashSet();
            HashSet<LockType> visibleLockTypes = GetVisibleLocks().ToHashSet();

            foreach (HintElement hintElement in hintElements)
            {
                var matchMark = visibleMarkTypes.Contains(hintElement.markType);
                var matchLock = visibleLockTypes.Contains(hintElement.lockType);

                // A hint stays active when either its mark type or its lock type is present in
                // some visible room.
                hintElement.gameObject.SetActive(matchMark || matchLock);
            }
        }

        private void UpdateVisiblerooms()
        {
            // Where is deferred, so IsVisible runs each time this sequence is enumerated, once per
            // enum value in the Any calls below.
            visibleRooms = MapManager.Instance._rooms.Where(room => room.IsVisible());
        }

        private IEnumerable<MarkType> GetVisibleMarks()
        {
            return WELSANIA.Core.Utils.GetEnumValues<MarkType>()
                .Where(markType => visibleRooms.Any(room => room.Contains(markType, false)));
        }

        private IEnumerable<LockType> GetVisibleLocks()
        {
            return WELSANIA.Core.Utils.GetEnumValues<LockType>()
                .Where(lockType => visibleRooms.Any(room => room.ContainsLock(lockType)));
        }
    }
}
