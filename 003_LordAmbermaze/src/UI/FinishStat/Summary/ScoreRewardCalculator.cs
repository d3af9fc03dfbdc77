/*
 * Builds the Session gold reward for a summed score.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat.Summary
{
    public class ScoreRewardCalculator : IScoreRewardCalculator
    {
        private readonly float _divider;
        private int maxGold;
        
        public ScoreRewardCalculator(float divider, int gold)
        {
            _divider = divider;
            maxGold = gold;
        }

        public BaseReward CalcReward(int score)
        {
            var clearedScore = score / _divider;

            // The amount is always the maxGold given to the constructor; the score does not change
            // it.
            return new BaseReward(StorageType.Session, ResType.Gold, maxGold);
        }
    }
}
