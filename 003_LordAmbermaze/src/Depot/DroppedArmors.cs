using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core.Depot;

namespace LordAmbermaze.Depot
{
    /// <summary>
    /// Dropped armour grouped by room, as DroppedConsumables keeps its drops.
    /// </summary>
    [Serializable]
    public class DroppedArmors
    {
        public readonly Dictionary<RoomPosition, List<DroppedArmor>> _armorsDict = new Dictionary<RoomPosition, List<DroppedArmor>>();

        public void Add(ArmorData armorData, ItemPosition itemPosition)
        {
            if (!_armorsDict.TryGetValue(itemPosition.RoomPosition, out var armors))
            {
                armors = new List<DroppedArmor>();
                _armorsDict.Add(itemPosition.RoomPosition, armors);
            }
            armors.Add(new DroppedArmor(armorData, itemPosition));
        }

        /// <summary>
        /// Removes the first piece with that id at that position; an unknown one is ignored.
        /// </summary>
        public void OnTake(int id, ItemPosition itemPosition)
        {
            if (!_armorsDict.TryGetValue(itemPosition.RoomPosition, out var armors))
            {
                return;
            }
            var armor = armors.FirstOrDefault(dropped => dropped.ArmorData.Id == id && dropped.ItemPosition == itemPosition);
            if (armor != null)
            {
                armors.Remove(armor);
            }
        }

        /// <summary>
        /// The live list of the room, or null if nothing was ever dropped there.
        /// </summary>
        public List<DroppedArmor> GetAllArmors(RoomPosition roomPosition)
        {
            _armorsDict.TryGetValue(roomPosition, out var armors);
            return armors;
        }
    }
}
