/*
 * Serializable record of a dropped bag: where it lies, as an ItemPosition holding room and
 * position, and how much gold it holds.
 */
using WELSANIA.Core.Depot;
using System;
using UnityEngine;

namespace LordAmbermaze.Player.DeathBag
{
    // Сам рюкзак.
    [Serializable]
    public class DeathBag
    {
        public ItemPosition ItemPos;
        public int GoldAmount;

        public DeathBag(ItemPosition itemPos, int goldAmount)
        {
            ItemPos = itemPos;
            GoldAmount = goldAmount;
        }
    }
}
