/*
 * Scores how far a stat stays below a maximum, scaled by a multiplier and truncated toward zero.
 */
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat.ScoreCalculators
{
    public class LessPerfectCalculator : IScoreCalculator
    {
        private readonly float _multiplier;
        private readonly int _max;

        public LessPerfectCalculator(float multiplier, int max)
        {
            _multiplier = multiplier;
            _max = max;
        }

        public int Calc(int stat)
        {
            // With max 10, multiplier 1.5 and stat 3, the result is 7 * 1.5 = 10.5, which becomes
            // 10. A stat above 10 returns 0.
            var clearedStat = _max - stat;

            if (clearedStat < 0)
                return 0;

            return (int) (clearedStat * _multiplier);
        }
    }
}
