/*
 * Pays all or nothing: the full maxGold only when the stat is exactly zero, otherwise 0.
 */
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat.ScoreCalculators
{
    public class ZeroPerfect : IScoreCalculator
    {
        private int _maxGold;

        public ZeroPerfect(int maxGold)
        {
            _maxGold = maxGold;
        }

        public int Calc(int stat)
        {
            if (stat == 0)
                return _maxGold;

            return 0;
        }
    }
}
