/*
 * Drives one row of the finish screen: it fades in the row's icon and name, starts the stat value
 * and medal animations, and about two seconds later adds the stat's score to the shared summary.
 * The constructor binds the row UI and the medal; when it gets no row it binds nothing and
 * Initialized stays false. SetSummary must be called before the Show sequence completes, since
 * AddToSummary writes to that summary.
 */
using DG.Tweening;
using LordAmbermaze.UI.FinishStat.MedalCalculator;
using LordAmbermaze.UI.FinishStat.MedalStats;
using LordAmbermaze.UI.FinishStat.Summary;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat
{
    public class LevelStat
    {
        protected SummaryStat _summaryStat;
        private string _name;
        private IFinishStat _finishStat;

        private IMedalCalculator _medalCalculator;
        private IMedalStat _medalStat;

        private StatLineUi _statLineUi;

        public int Score => _finishStat.Score;
        public bool Initialized { get; private set; } = false;

        public LevelStat(string name, StatLineUi statLineUi, IFinishStat finishStat, IMedalCalculator medalCalculator)
        {
            _name = name;
            _finishStat = finishStat;
            _medalCalculator = medalCalculator;
            Init(statLineUi);
        }

        private void Init(StatLineUi statLineUi)
        {
            // A null row leaves _statLineUi and _medalStat unset, so this class's Show and
            // InstantShow cannot run; the subclass passes null and overrides both.
            if (statLineUi == null) return;
                
            _statLineUi = statLineUi;

            _statLineUi.Name.DOFade(0,0);
            _statLineUi.Icon.DOFade(0, 0);
            _finishStat.Init(statLineUi.Stat);

            // The medal component is looked up through its interface on the Medal image's object
            // and is given the stat type and calculator.
            _medalStat = statLineUi.Medal.gameObject.GetComponent<IMedalStat>(); 
            _medalStat.Init(_finishStat.StatType, _medalCalculator);

            Initialized = true;
        }

        public virtual void Show(float showTime = 1f, float delay = 0f)
        {
            var sequence = DOTween.Sequence();

            sequence.Append(_statLineUi.Icon.DOFade(1, .4f));
            sequence.Join(_statLineUi.Name.DOFade(1, .4f));
            // The icon and name take .4 seconds, then 1.6 more pass, so the score reaches the
            // summary 2 seconds after Show.
            sequence.AppendInterval(1.6f).OnComplete(AddToSummary);

            // The value animation runs beside the sequence, not inside it, with a fixed .5 second
            // delay.
            _finishStat.Show(showTime, .5f);
            _medalStat.Show(1.5f);
        }

        protected void AddToSummary()
        {
            _summaryStat.PartionAdd(_finishStat.Score);
        }

        public virtual void InstantShow()
        {
            _statLineUi.Name.DOFade(1, 0);
            _statLineUi.Icon.DOFade(1, 0);
            _finishStat.InstantShow();
            _medalStat.InstantShow();
        }

        internal void SetSummary(SummaryStat summaryStat)
        {
            _summaryStat = summaryStat;
        }
    }
}
