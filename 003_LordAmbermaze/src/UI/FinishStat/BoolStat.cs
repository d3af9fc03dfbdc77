/*
 * Shows a pass/fail stat line on the finish screen. The provider's value goes through the score
 * calculator, and the resulting score chooses one of two fixed messages. Init must supply the text
 * field before Show or InstantShow, which both write the message and the current localization font
 * straight away.
 */
using LordAmbermaze.UI.FinishStat.ScoreCalculators;
using LordAmbermaze.UI.FinishStat.StatProviders;
using LordAmbermaze.UI.Level;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat
{
    public class BoolStat : IFinishStat
    {
        private readonly IScoreCalculator _scoreCalculator;
        private readonly string _successMessage;
        private readonly string _failMessage;
        private TextMeshProUGUI _textStat;

        private IStatProvider _statProvider;

        /// <summary>
        /// Recomputed from the provider on every read, so it follows the stat's current value.
        /// </summary>
        public int Score => _scoreCalculator.Calc(_statProvider.Stat);

        public StatType StatType { get; }

        public BoolStat(StatType statType, IStatProvider statProvider, IScoreCalculator scoreCalculator, string successMessage, string failMessage)
        {
            StatType = statType;
            _statProvider = statProvider;
            _scoreCalculator = scoreCalculator;
            _successMessage = successMessage;
            _failMessage = failMessage;
        }
        public void Init(TextMeshProUGUI textStat)
        {
            _textStat = textStat;
        }
        private void OnShow(out int score)
        {
            var statValue = _statProvider.Stat;

            score = _scoreCalculator.Calc(statValue);

            // Any score above zero shows the success message; zero or below shows the fail
            // message.
            _textStat.text = score > 0 ? _successMessage : _failMessage;
            _textStat.font = MultiLocalization.Instance.getCurrentFont();
        }

        public void Show(float showTime, float delay)
        {
            OnShow(out var score);
        }

        public void InstantShow()
        {
            OnShow(out var score);
        }
    }
}
