/*
 * Drives the gold total line of a level summary. Init must run first because it attaches the
 * DigitsIncrementEffect that every display call uses. PartionAdd raises the running total with a
 * short count-up and a looping sound. InstantShow jumps to the final sum and blocks further adds.
 * ClaimReward grants whatever total was reached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.UI.Level;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat.Summary
{
    public class SummaryStat
    {
        private readonly IEnumerable<LevelStat> _levelStats;
        private readonly IScoreRewardCalculator _scoreRewardCalculator;
        private SummaryLineUi _summaryLineUi;
        private DigitsIncrementEffect _sumScoreEffect, _goldRewardEffect;
        private int _goldAmount;
        private bool finish = false;

        public bool Initialized { get; private set; }

        public SummaryStat(IScoreRewardCalculator scoreRewardCalculator, IEnumerable<LevelStat> levelStats)
        {
            _scoreRewardCalculator = scoreRewardCalculator;
            _levelStats = levelStats;
        }

        public void Init(SummaryLineUi summaryLineUi)
        {
            // AddComponent attaches a new effect on each call.
            _goldRewardEffect = summaryLineUi.GoldReward.gameObject.AddComponent<DigitsIncrementEffect>();
            Initialized = true;
        }

        private void OnShow(out int sumScore, out int goldAmount)
        {
            // This sums every level's Score, so scores of 120 and 80 give 200.
            sumScore = _levelStats.Aggregate(0, (sum, levelStat) => sum += levelStat.Score);
            var rewards = _scoreRewardCalculator.CalcReward(sumScore);
            goldAmount = (int) rewards.GetAmount(StorageType.Session, ResType.Gold);
        }

        public void Show(float showTime = 1f, float delay = 0f)
        {
            OnShow(out var sumScore, out var goldAmount);
            // The running total is set to the score sum itself, not to the calculator's gold
            // amount.
            _goldAmount = sumScore;
        }

        public void InstantShow()
        {
            // Setting finish first makes later PartionAdd calls no-ops, so the displayed total
            // stays at the sum.
            finish = true;
            OnShow(out var sumScore, out var goldAmount);
            _goldAmount = sumScore;

            _goldRewardEffect.InstantShow(sumScore, "", "");
            SoundManager.StopLoopSound(SoundType.itemNumber3, 0.1f);
        }

        internal void PartionAdd(int score)
        {
            if(finish)
            {
                return;
            }
            
            // The loop sound starts only for positive scores, but the stop callback is passed on
            // every call.
            if(score > 0)
            {
                SoundManager.PlayLoopSound(SoundType.itemNumber3, 1, 0.1f, SoundGroup.UI);
            }

            // The effect gets the new total and the previous _goldAmount, which is updated only
            // after the call. Its completion callback stops the loop sound started above.
            _goldRewardEffect.StartIncrement(_goldAmount + score, .3f, 0, "", _goldAmount, "+", () => SoundManager.StopLoopSound(SoundType.itemNumber3, 0.1f));
            _goldAmount += score;
        }

        public void ClaimReward()
        {
            // Claims the current running total into Session gold, whether or not an animation is
            // still playing.
            var reward = new Reward(StorageType.Session, ResType.Gold, _goldAmount);
            reward.Claim();
        }
    }
}
