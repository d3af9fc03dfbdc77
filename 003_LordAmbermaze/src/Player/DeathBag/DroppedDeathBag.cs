/*
 * Serializable state for at most one dropped bag and the bag most recently picked up. Drop
 * replaces any earlier bag. OnTake moves the dropped bag into the taken slot, whose gold
 * TakenBagGold reports (0 if none) until OnSwitchRoom clears it. Restore copies both slots from
 * loaded data.
 */
using System;
using WELSANIA.Core.Depot;

namespace LordAmbermaze.Player.DeathBag
{
    [Serializable]
    public class DroppedDeathBag
    {
        public DeathBag _takenBag;
        public DeathBag _deathBag;

        public int TakenBagGold => _takenBag?.GoldAmount ?? 0;

        public void Drop(ItemPosition itemPos, int goldAmount)
        {
            _deathBag = new DeathBag(itemPos, goldAmount);
        }

        public void OnSwitchRoom()
        {
            _takenBag = null;
        }

        public void OnTake()
        {
            _takenBag = _deathBag;
            _deathBag = null;
        }

        public bool HaveDeathBagInRoom(RoomPosition roomPosition)
        {
            return _deathBag != null && _deathBag.ItemPos.RoomPosition == roomPosition;
        }

        public DeathBag Get()
        {
            return _deathBag;
        }

        internal void Restore(DroppedDeathBag droppedDeathBag)
        {
            _deathBag = droppedDeathBag._deathBag;
            _takenBag = droppedDeathBag._takenBag;
        }
    }
}
