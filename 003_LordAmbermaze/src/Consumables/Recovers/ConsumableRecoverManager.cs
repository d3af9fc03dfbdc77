/*
 * Respawns the dropped consumables stored for the current room by creating an instant drop for
 * each recorded type and position.
 */
using WELSANIA.Core;
using LordAmbermaze.Consumables.Dropped;
using LordAmbermaze.Depot;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Level;
using System.Collections.Generic;
using WELSANIA.Core.Depot;

namespace LordAmbermaze.Consumables.Recovers
{
    public class ConsumableRecoverManager
    {
        public void StartRecover()
        {
            // Without a LevelManager there is no current room to look up.
            if (LevelManager.Instance == null)
            {
                return;
            }
            DroppedConsumables droppedConsumables = Storage.Instance.DataS.DroppedConsumables;
            
            RoomPosition roomPosition = LevelManager.Instance.CurRoomPosition;
            
            List<DroppedConsumable> droppedList = droppedConsumables.GetAllConsumables(roomPosition);

            // Null means nothing was ever dropped in this room; an empty list means every recorded
            // drop was taken.
            if (droppedList == null || droppedList.Count <= 0)
            {
                return;
            }

            foreach (DroppedConsumable dropped in droppedList)
            {
                Singleton<DropsManager>.Instance.CreateInstantDrop(dropped.Type, dropped.ItemPosition.Position);
            }
        }
    }
}
