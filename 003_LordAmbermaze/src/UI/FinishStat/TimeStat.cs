/*
 * A digit stat that, after the shared digit-stat setup, gives its increment effect a time
 * formatter so the counted value is shown as a time.
 */
using LordAmbermaze.UI.FinishStat.Formatter;
using LordAmbermaze.UI.FinishStat.ScoreCalculators;
using LordAmbermaze.UI.FinishStat.StatProviders;
using LordAmbermaze.UI.Level;
using TMPro;

namespace LordAmbermaze.UI.FinishStat
{
    public class TimeStat : DigitStat
    {
        public TimeStat(StatType statType, IStatProvider statProvider,
            IScoreCalculator scoreCalculator) : base(statType, statProvider, scoreCalculator)
        {
        }

        public override void Init(TextMeshProUGUI textStat)
        {
            base.Init(textStat);
            // Done after base.Init, so the time formatter is what the effect holds once Init
            // returns.
            _statIncrementEffect.SetFormatter(new TimeFormatter());
        }
    }
}
