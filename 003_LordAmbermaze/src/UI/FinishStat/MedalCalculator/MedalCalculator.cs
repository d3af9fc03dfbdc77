/*
 * Picks a medal tier by testing the provider's current stat against the gold, then silver, then
 * bronze limit with a configurable comparator. CompletionPercent separately maps a stat to a 0 to
 * 1 fill. Normally it is the share of the gold limit. When reversed, it is one minus the share of
 * the bronze limit.
 */
using WELSANIA.Core;
using LordAmbermaze.UI.FinishStat.ScoreCalculators;
using LordAmbermaze.UI.FinishStat.StatProviders;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat.MedalCalculator
{
    public class MedalCalculator : IMedalCalculator
    {
        private readonly IScoreCalculator _scoreCalculator;
        private readonly IStatProvider _statProvider;
        private readonly comparators _comparator;
        private readonly int _bronzeScoreLimit;
        private readonly int _silverScoreLimit;
        private readonly int _goldScoreLimit;
        private bool _reverse;

        public MedalCalculator(IStatProvider statProvider, comparators comparator, int bronzeScoreLimit,
            int silverScoreLimit, int goldScoreLimit, bool reverse = false)
        {
            _statProvider = statProvider;
            _comparator = comparator;
            _bronzeScoreLimit = bronzeScoreLimit;
            _silverScoreLimit = silverScoreLimit;
            _goldScoreLimit = goldScoreLimit;
            _reverse = reverse;
        }

        public MedalType CalcMedal()
        {
            var stat = _statProvider.Stat;

            // Tiers are tried from highest to lowest and the first that passes wins. The limits
            // must be ordered so that passing a higher tier's comparison is harder.
            if (Compare(_goldScoreLimit))
                return MedalType.Gold;

            if (Compare(_silverScoreLimit))
                return MedalType.Silver;

            if (Compare(_bronzeScoreLimit))
                return MedalType.Bronze;

            return MedalType.None;
        }

        public float CompletionPercent(int stat)
        {
            var result = 0f;
            // For example, unreversed with gold 100 and stat 40 gives 0.4. Reversed with bronze
            // 300 and stat 120 gives 1 - 0.4 = 0.6, and any stat above 300 gives 0.
            var limit = _reverse ? _bronzeScoreLimit : _goldScoreLimit;

            // A zero or negative limit counts as fully complete whatever the stat, which also
            // keeps the division below from dividing by zero.
            if (limit <= 0)
                return 1;
            
            if (stat > limit)
            {
                result = 1;
            }
            else
            {
                // A negative stat yields a negative share, which the final clamp turns into 0, or
                // into 1 when reversed.
                result = (float) stat / limit;
            }

            if (_reverse)
            {
                return Mathf.Clamp(1 - result, 0, 1);
            }

            return Mathf.Clamp(result, 0, 1);

        }

        private bool Compare(int limit)
        {
            return WELSANIA.Core.Utils.Compare(_comparator, _statProvider.Stat, limit);
        }
    }
}
