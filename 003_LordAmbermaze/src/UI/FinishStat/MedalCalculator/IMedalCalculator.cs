/*
 * Picks a medal and gives how complete a stat value is.
 */
namespace LordAmbermaze.UI.FinishStat.MedalCalculator
{
    public interface IMedalCalculator
    {
        MedalType CalcMedal();
        float CompletionPercent(int stat);
    }
}
