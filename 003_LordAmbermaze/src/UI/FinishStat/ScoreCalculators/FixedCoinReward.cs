/*
 * Pays a share of a fixed gold amount equal to the medal calculator's completion fraction, rounded
 * up.
 */
using LordAmbermaze.UI.FinishStat.MedalCalculator;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat.ScoreCalculators
{
    public class FixedCoinReward : IScoreCalculator
    {
        private readonly IMedalCalculator _medalCalculator;
        private int _stepMaxGold;

        public FixedCoinReward(IMedalCalculator medalCalculator, int stepMaxGold)
        {
            _medalCalculator = medalCalculator;
            _stepMaxGold = stepMaxGold;
        }

        public int Calc(int stat)
        {
            // For example, a completion of 0.41 with stepMaxGold 10 gives 4.1, which rounds up to
            // 5. Any completion above zero pays at least 1.
            return (int) Mathf.Ceil(_medalCalculator.CompletionPercent(stat) * _stepMaxGold);
        }
    }
}
