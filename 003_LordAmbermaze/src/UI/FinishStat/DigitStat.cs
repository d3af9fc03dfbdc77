/*
 * Shows a numeric stat on the finish screen by fading its text in and counting the number up
 * through a DigitsIncrementEffect added to the text object. Init must run first: it attaches that
 * effect and hides the text. Show or InstantShow then reveal it. Score is recomputed from the
 * provider on each read.
 */
using DG.Tweening;
using LordAmbermaze.UI.FinishStat.ScoreCalculators;
using LordAmbermaze.UI.FinishStat.StatProviders;
using LordAmbermaze.UI.Level;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat
{
    public class DigitStat : IFinishStat
    {
        private readonly IScoreCalculator _scoreCalculator;

        private IStatProvider _statProvider;

        protected DigitsIncrementEffect _statIncrementEffect;
        private TextMeshProUGUI _textStat;

        public int Score => _scoreCalculator.Calc(_statProvider.Stat);

        public StatType StatType { get; }

        public DigitStat(StatType statType, IStatProvider statProvider, IScoreCalculator scoreCalculator)
        {
            StatType = statType;
            _statProvider = statProvider;
            _scoreCalculator = scoreCalculator;
        }

        public virtual void Init(TextMeshProUGUI textStat)
        {
            _textStat = textStat;
            _statIncrementEffect = textStat.gameObject.AddComponent<DigitsIncrementEffect>();
            // A zero-duration fade makes the text fully transparent at once, so it stays hidden
            // until Show.
            _textStat.DOFade(0, 0);
        }

        public void Show(float showTime, float delay)
        {
            var sequence = DOTween.Sequence();
            sequence.PrependInterval(delay);
            sequence.Append(_textStat.DOFade(1, .3f));

            // The count is given the moment the .3 second fade ends: with delay .5 the text fades
            // in from .5 to .8 seconds, and .8 is passed as the start.
            _statIncrementEffect.StartIncrement(_statProvider.Stat, showTime, .3f + delay);
        }

        public void InstantShow()
        {
            _statIncrementEffect.InstantShow(_statProvider.Stat);
            _textStat.DOFade(1, 0);
        }
    }
}
