using System;

namespace WELSANIA.Core.Depot
{
    /// <summary>
    /// A saved armour piece: its config id and the durability it has left.
    /// </summary>
    [Serializable]
    public class ArmorData
    {
        public int Id;
        public int Durability;

        public ArmorData(int id, int durability)
        {
            Id = id;
            Durability = durability;
        }
    }
}
