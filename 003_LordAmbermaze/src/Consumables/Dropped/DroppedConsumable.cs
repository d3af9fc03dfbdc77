/*
 * Records consumables dropped on the map as serializable type-and-position pairs, kept both in a
 * flat list and in a dictionary that groups the same objects by room position. Add writes to both
 * collections. OnTake removes the first record matching type and position from both.
 * GetAllConsumables returns one room's group, which ConsumableRecoverManager reads to respawn
 * drops. Removal from a room's group works by reference to the record found in the flat list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core.Depot;
using LordAmbermaze.Core;

namespace LordAmbermaze.Consumables.Dropped
{
    [Serializable]
    public class DroppedConsumable
    {
        public DropType Type;
        public ItemPosition ItemPosition; 
        
        public DroppedConsumable(DropType type, ItemPosition itemPosition)
        {
            Type = type;
            ItemPosition = itemPosition;
        }
    }

    [Serializable]
    public class DroppedConsumables
    {
        public readonly List<DroppedConsumable> _droppedConsumables = new List<DroppedConsumable>();
        public readonly Dictionary<RoomPosition, List<DroppedConsumable>> _consumablesDict = new Dictionary<RoomPosition, List<DroppedConsumable>>();
        
        public void Add(DropType dropType, ItemPosition itemPosition)
        {
            var consumable = new DroppedConsumable(dropType, itemPosition);
            _droppedConsumables.Add(consumable);
            RecordToDict(itemPosition.RoomPosition, consumable);
        }

        public void OnTake(DropType dropType, ItemPosition itemPosition)
        {
            // Only the first match is removed, so two identical records at one position need two
            // calls.
            var consumable = _droppedConsumables
                .FirstOrDefault(droppedConsumable => droppedConsumable.ItemPosition == itemPosition 
                                                     && droppedConsumable.Type == dropType);
            if (consumable == null)
            {
                return;
            }
            _droppedConsumables.Remove(consumable);
            RemoveFromDict(consumable);
        }

        public List<DroppedConsumable> GetAllConsumables(RoomPosition roomPosition)
        {
            if (!_consumablesDict.TryGetValue(roomPosition, out var consumables))
            {
                // Null means no drop was ever recorded for the room. Once all of a room's drops
                // are taken, an empty list stays, because RemoveFromDict never deletes the key.
                return null;
            }

            // This is the stored list itself, so callers see later Add and OnTake changes.
            return consumables;
        }

        private void RecordToDict(RoomPosition roomPosition, DroppedConsumable droppedConsumable)
        {
            _consumablesDict.TryGetValue(roomPosition, out var consumables);

            if (consumables == null)
            {
                consumables = new List<DroppedConsumable>();
            }
            
            consumables.Add(droppedConsumable);
            _consumablesDict[roomPosition] = consumables;
        }

        private void RemoveFromDict(DroppedConsumable consumable)
        {
            if (!_consumablesDict.TryGetValue(consumable.ItemPosition.RoomPosition, out var consumables))
            {
                return;
            }
            
            consumables.Remove(consumable);
        }
    }
}
