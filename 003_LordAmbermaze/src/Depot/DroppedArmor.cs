/*
 * Pairs armour with where it lies; serializable, so it is stored in the save inside DroppedArmors.
 */
using System;
using WELSANIA.Core.Depot;

namespace LordAmbermaze.Depot
{
    [Serializable]
    public class DroppedArmor
    {
        public ArmorData ArmorData;
        public ItemPosition ItemPosition;

        public DroppedArmor(ArmorData armorData, ItemPosition itemPosition)
        {
            ArmorData = armorData;
            ItemPosition = itemPosition;
        }
    }
}
