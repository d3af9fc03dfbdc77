using System;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze
{
    /// <summary>
    /// One catch of a fishing table: what is claimed, the sprite thrown to the fisher, and its
    /// share in the weighted pick.
    /// </summary>
    [Serializable]
    public class FishReward
    {
        public Reward reward;
        public Sprite sprite;
        public int Weight;
    }
}
