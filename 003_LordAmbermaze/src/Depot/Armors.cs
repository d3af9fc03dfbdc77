using System;
using System.Collections.Generic;
using LordAmbermaze.Assets.ArmorDrops;
using WELSANIA.Core.Depot;

namespace LordAmbermaze.Depot
{
    /// <summary>
    /// The armour part of the save: what the hero wears, what lies dropped in rooms, and the drop
    /// table state.
    /// </summary>
    [Serializable]
    public class Armors
    {
        public List<ArmorData> DressedArmors = new List<ArmorData>();
        public DroppedArmors DroppedArmors = new DroppedArmors();
        public ArmorDropsState DropsState = new ArmorDropsState();
    }
}
