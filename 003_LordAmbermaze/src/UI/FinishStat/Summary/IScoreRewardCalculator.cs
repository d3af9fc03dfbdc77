/*
 * Maps a score to the reward it earns.
 */
using WELSANIA.Core;

namespace LordAmbermaze.UI.FinishStat.Summary
{
    public interface IScoreRewardCalculator
    {
        BaseReward CalcReward(int score);
    }
}
