/*
 * Shows the no-damage row of the finish screen as a pass or fail mark instead of a number. A gold
 * medal from the calculator fades in the active text and two diamonds; any other result fades in
 * the inactive text and fills a cross bar. It passes a null row to the base, so the base binds
 * nothing and these overrides replace its display. The score still comes from the base's finish
 * stat and is added to the summary once the chosen sequence ends.
 */
using DG.Tweening;
using LordAmbermaze.UI.FinishStat.MedalCalculator;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat
{
    public class LevelStatNoDamage : LevelStat
    {
        private string _name;
        private StatLineUi2 statLine;
        private IMedalCalculator _medalCalculator;
        public LevelStatNoDamage(StatLineUi2 statLine, IFinishStat finishStat, IMedalCalculator medalCalculator) : base("", null, finishStat, medalCalculator)
        {
            _medalCalculator = medalCalculator;
            this.statLine = statLine;
            // Starts with the cross bar empty and every text and diamond transparent, so only the
            // chosen outcome becomes visible.
            statLine.crossBar.fillAmount = 0;
            statLine.textActive.DOFade(0, 0);
            statLine.textInActive.DOFade(0, 0);
            statLine.diamond1.DOFade(0, 0);
            statLine.diamond2.DOFade(0, 0);
        }
        public override void Show(float showTime, float delay)
        {
            // Only Gold counts as success; every other medal shows the fail look.
            if (_medalCalculator.CalcMedal() == MedalType.Gold)
            {
                ShowSucces();
                return;
            };

            ShowLoose();
        }

        private void ShowSucces()
        {
            var seq = DOTween.Sequence();
            seq.Append(statLine.textActive.DOFade(1, .5f));
            seq.Join(statLine.diamond1.DOFade(1, .5f));
            seq.Join(statLine.diamond2.DOFade(1, .5f));
            // The text and both diamonds fade together for .5 seconds, so the score is added after
            // .7 seconds.
            seq.AppendInterval(.2f).OnComplete(AddToSummary);
        }
        private void ShowLoose()
        {
            var seq = DOTween.Sequence();
            seq.Append(statLine.textInActive.DOFade(1, .5f));
            // Here the bar fill follows the text fade instead of joining it, so the score is added
            // after 1.2 seconds.
            seq.Append(statLine.crossBar.DOFillAmount(1, .5f));
            seq.AppendInterval(.2f).OnComplete(AddToSummary);
        }

        public override void InstantShow()
        {
            if (_medalCalculator.CalcMedal() == MedalType.Gold)
            {
                InstantShowSucess();
                return;
            };
            
            InstantShowLoose();
        }

        private void InstantShowSucess()
        {
            statLine.diamond1.DOFade(1, 0);
            statLine.diamond2.DOFade(1, 0);
            statLine.textActive.DOFade(1, 0);
        }

        private void InstantShowLoose()
        {
            statLine.textInActive.DOFade(1, 0);
            statLine.crossBar.DOFillAmount(1, 0);
        }
    }
}
