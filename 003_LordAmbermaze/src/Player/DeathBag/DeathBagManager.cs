/*
 * StartRecover respawns the stored death bag if it was dropped in the room that LevelManager
 * reports as current; without a LevelManager instance or a bag there, it does nothing.
 */
using WELSANIA.Core.Depot;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using UnityEngine;

namespace LordAmbermaze.Player.DeathBag
{

    public class DeathBagManager
    {
        public void StartRecover()
        {
            if (LevelManager.Instance == null)
            {
                return;
            }

            DroppedDeathBag droppedBag = Storage.Instance.DataS.DroppedDeathBag;
            RoomPosition roomPosition = LevelManager.Instance.CurRoomPosition;

            if (!droppedBag.HaveDeathBagInRoom(roomPosition))
            {
                return;
            }

            var deathBag = droppedBag.Get();
            DeathBagCreator.Instance.Create(deathBag);
        }
    }
}
