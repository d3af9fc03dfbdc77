/*
 * Scores a stat linearly as the stat times an integer multiplier, with no clamping.
 */
namespace LordAmbermaze.UI.FinishStat.ScoreCalculators
{
    public class ScoreCalculator : IScoreCalculator
    {
        private readonly int _multiplier;

        public ScoreCalculator(int multiplier)
        {
            _multiplier = multiplier;
        }

        public int Calc(int stat)
        {
            return stat * _multiplier;
        }
    }
}
