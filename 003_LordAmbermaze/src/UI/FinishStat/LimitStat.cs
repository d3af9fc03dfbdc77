/*
 * Shows a stat as a counted value out of a fixed limit, passing a suffix such as "/5" for a limit
 * of 5 to a DigitsIncrementEffect on the text object. Init only attaches that effect and must run
 * before Show or InstantShow. The score is recomputed from the provider on every read and does not
 * use the limit.
 */
using LordAmbermaze.UI.FinishStat.ScoreCalculators;
using LordAmbermaze.UI.FinishStat.StatProviders;
using LordAmbermaze.UI.Level;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat
{
    public class LimitStat : IFinishStat
    {
        private readonly IScoreCalculator _scoreCalculator;

        private readonly int _limit;

        private readonly IStatProvider _statProvider;

        private DigitsIncrementEffect _statIncrementEffect;

        public int Score => _scoreCalculator.Calc(_statProvider.Stat);

        public StatType StatType { get; }

        public LimitStat(StatType statType, IStatProvider statProvider, IScoreCalculator scoreCalculator, int limit)
        {
            StatType = statType;
            _statProvider = statProvider;
            _scoreCalculator = scoreCalculator;
            _limit = limit;
        }

        public void Init(TextMeshProUGUI textStat)
        {
            _statIncrementEffect = textStat.gameObject.AddComponent<DigitsIncrementEffect>();
        }

        public void Show(float showTime, float delay)
        {
            var statValue = _statProvider.Stat;

            // Unlike DigitStat, the given delay is passed straight through and no fade is applied.
            _statIncrementEffect.StartIncrement(statValue, showTime, delay, $"/{_limit}");
        }

        public void InstantShow()
        {
            var statValue = _statProvider.Stat;
            _statIncrementEffect.InstantShow(statValue, $"/{_limit}");
        }
    }
}
