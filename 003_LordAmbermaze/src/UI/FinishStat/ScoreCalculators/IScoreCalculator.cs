/*
 * Maps a raw stat value to an integer score.
 */
namespace LordAmbermaze.UI.FinishStat.ScoreCalculators
{
    public interface IScoreCalculator
    {
        int Calc(int stat);
    }
}
