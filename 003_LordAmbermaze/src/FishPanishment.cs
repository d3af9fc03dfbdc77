using System;
using UnityEngine;

namespace LordAmbermaze
{
    /// <summary>
    /// What a critical miss pulls out of the water; its sprite is thrown at the fisher.
    /// </summary>
    [Serializable]
    public class FishPanishment
    {
        public Sprite sprite;
    }
}
