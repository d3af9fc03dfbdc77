/*
 * The medal part of a finish-screen line: it is set up with a stat type and a calculator, and
 * shown after a delay or at once.
 */
using LordAmbermaze.UI.FinishStat.MedalCalculator;
using LordAmbermaze.UI.Level;

namespace LordAmbermaze.UI.FinishStat.MedalStats
{
    public interface IMedalStat
    {
        void Init(StatType statType, IMedalCalculator medalCalculator);
        void Show(float delay);
        void InstantShow();
    }
}
