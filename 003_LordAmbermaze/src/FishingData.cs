using System;

namespace LordAmbermaze
{
    /// <summary>
    /// The weighted catch table of one fishing difficulty.
    /// </summary>
    [Serializable]
    public class FishingData
    {
        public FishingDifficulty difficulty;
        public FishReward[] fishingRewards;
    }
}
