/*
 * Runs the end-of-level results screen. Open builds seven stat rows: deaths, kills, secrets,
 * challenge, puzzle, danger and no damage. Each row pairs a counter provider, a medal calculator
 * with limits from LevelStatConfig and a coin reward, and all rows feed one SummaryStat. Open also
 * blocks screen fade and starts the "show" animation. OnOpened then runs a coroutine that reveals
 * the rows one at a time and then the summary. While the screen is open, Use first skips the
 * reveal and then closes the screen, which claims the summary reward, unblocks and runs the stored
 * callback.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Level;
using LordAmbermaze.UI.FinishStat;
using LordAmbermaze.UI.FinishStat.MedalCalculator;
using LordAmbermaze.UI.FinishStat.ScoreCalculators;
using LordAmbermaze.UI.FinishStat.StatProviders;
using LordAmbermaze.UI.FinishStat.Summary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Depot;
using LordAmbermaze.Stats;
using UnityEngine;

namespace LordAmbermaze.UI.Level
{
    /// <summary>
    /// Per-stat settings from the config; InitStats looks up each entry by StatType and hands its
    /// three medal limits to that stat's MedalCalculator.
    /// </summary>
    [System.Serializable]
    public class StatOption
    {
        public StatType StatType;
        public float Multiplier;
        public float Max;
        public int BronzeLimit;
        public int SilverLimit;
        public int GoldLimit;
    }
    public class LevelFinishStat : MonoBehaviour
    {
        [SerializeField] private GameObject _prefab;
        [SerializeField] private GameObject _summaryPrefab;
        [SerializeField] private GameObject _pressButton;

        [SerializeField] private StatLineUi deathsLine;
        [SerializeField] private StatLineUi killsLine;
        [SerializeField] private StatLineUi treasuresLine;
        [SerializeField] private StatLineUi challengeLine;
        [SerializeField] private StatLineUi puzzleLine;
        [SerializeField] private StatLineUi dangeLine;
        [SerializeField] private StatLineUi2 noDamageLine;

        [SerializeField] private SummaryLineUi _summaryLine;

        [SerializeField] private Transform _transform;

        [SerializeField] private Sprite _gold;
        [SerializeField] private Sprite _silver;
        [SerializeField] private Sprite _bronze;

        [SerializeField] private LevelStatConfig _levelStatConfig;

        [SerializeField] private UnityEngine.Events.UnityEvent _onOpen;

        [SerializeField] private TimeResult _timeResult;
        /// <summary>
        /// Set when the reveal coroutine starts and cleared in Close; Update ignores input while it
        /// is false.
        /// </summary>
        private bool _opened;
        /// <summary>
        /// True only while the reveal runs; it decides whether Use skips ahead or closes.
        /// </summary>
        private bool _showingProcess;
        /// <summary>
        /// Divider passed to ScoreRewardCalculator; it stays 1 in this class.
        /// </summary>
        private float _goldRewardDivider = 1f;
        private StatOption[] _statOptions;
        private Action _callback;

        private LevelFinishStatLine[] _finishStatLines;

        private SummaryStat _summaryStat;
        private ScoreRewardCalculator _scoreRewardCalculator;

        private Animator _anim;
        /// <summary>
        /// Set in Awake and cleared in OnDisable, so OpenS finds it only while this object is
        /// enabled.
        /// </summary>
        public static LevelFinishStat Instance = null;

        private IEnumerator _processEn;

        /// <summary>
        /// Filled by InitStats in display order; Process and InstantShow walk it in that same
        /// order.
        /// </summary>
        private readonly List<LevelStat> _levelStats = new List<LevelStat>();
        private void Update()
        {
            if (!_opened)
            {
               return;
            }

            if (ButtonWrap.GetButtonDown(CommonButtons.Use))
            {
                // A Use press during the reveal jumps to the final state, and the next press
                // closes the screen.
                if (_showingProcess)
                {
                    InstantShow();
                }
                else
                {
                    Close();
                }
            }
        }
        public static void OpenS(Action callBack, LevelStatConfig levelStatConfig = null)
        {
            if(Instance != null)
            {
                Instance.Open(callBack, levelStatConfig);
            } else
            {
                // With no instance the callback still runs at once, so the caller's flow carries
                // on even though no results are shown.
                Debug.LogError("No Instance Level Finish Stat");
                if (callBack != null) callBack();
            }
        }

        private void Awake()
        {
            _anim = GetComponent<Animator>();
            Instance = this;
        }

        private void OnDisable()
        {
            Instance = null;
        }

        private void Start()
        {
        }

        private StatOption GetOption(StatType statType)
        {
            // First throws InvalidOperationException when the config has no entry for the type, so
            // every type looked up in InitStats needs an entry in LevelStatConfig.Stats.
            return _statOptions.First((option) =>
            {
                return option.StatType == statType;
            });
        }

        private void InitStats()
        {
            _statOptions = _levelStatConfig.Stats;
            var scoreRewardCalculator = new ScoreRewardCalculator(_goldRewardDivider, _levelStatConfig.maxGold);
            _summaryStat = new SummaryStat(scoreRewardCalculator, _levelStats);
            _summaryStat.Init(_summaryLine);

            // Each counter row pays an eighth of maxGold by integer division: maxGold 400 gives
            // 50, and maxGold 100 gives 12. The no-damage row pays twice that amount.
            int baseMoneyReward = _levelStatConfig.maxGold / 8;

            StatOption option = GetOption(StatType.Death);
            var deathProvider = new CounterStatProvider(CommonCounters.LevelDeath);
            // Deaths alone uses the LOWER comparator and passes true as the last argument; the
            // other counter rows use EQUALS_OR_GREATER.
            var deathMedal = new MedalCalculator(deathProvider, comparators.LOWER, option.BronzeLimit, option.SilverLimit, option.GoldLimit, true);
            var deathScore = new FixedCoinReward(deathMedal, baseMoneyReward);
            var deathsStat = new DigitStat(StatType.Death, deathProvider, deathScore);
            var levelStatDeaths = new LevelStat("Deaths", deathsLine, deathsStat, deathMedal);

            // Each row is linked to the shared summary before it is added, and the order of these
            // adds is the order in which rows are revealed.
            levelStatDeaths.SetSummary(_summaryStat);
            _levelStats.Add(levelStatDeaths);

            option = GetOption(StatType.Kill);
            var killProvider = new CounterStatProvider(CommonCounters.LevelKills);
            var killMedal = new MedalCalculator(killProvider, comparators.EQUALS_OR_GREATER, option.BronzeLimit, option.SilverLimit, option.GoldLimit);
            var killScore = new FixedCoinReward(killMedal, baseMoneyReward);
            var killsStat = new DigitStat(StatType.Kill, killProvider, killScore);
            var levelStatKills = new LevelStat("Kills", killsLine, killsStat, killMedal);
            levelStatKills.SetSummary(_summaryStat);
            _levelStats.Add(levelStatKills);

            option = GetOption(StatType.Treasure);
            var treasureProvider = new CounterStatProvider(CommonCounters.LevelSecretFound);
            var treasureMedal = new MedalCalculator(treasureProvider, comparators.EQUALS_OR_GREATER, option.BronzeLimit, option.SilverLimit, option.GoldLimit);
            var treasureScore = new FixedCoinReward(treasureMedal, baseMoneyReward);
            var treasureStat = new DigitStat(StatType.Treasure, treasureProvider, treasureScore);
            var levelStatTreasures = new LevelStat("Secrets", treasuresLine, treasureStat, treasureMedal);

            levelStatTreasures.SetSummary(_summaryStat);
            _levelStats.Add(levelStatTreasures);

            option = GetOption(StatType.Challenge);
            var challengeProvider = new CounterStatProvider(CommonCounters.LevelChallengePass);
            var challengeMedal = new MedalCalculator(challengeProvider, comparators.EQUALS_OR_GREATER, option.BronzeLimit, option.SilverLimit, option.GoldLimit);
            var challengeScore = new FixedCoinReward(challengeMedal, baseMoneyReward);
            var challengeStat = new DigitStat(StatType.Challenge, challengeProvider, challengeScore);
            var levelStatChallenge = new LevelStat("Challenge", challengeLine, challengeStat, challengeMedal);

            levelStatChallenge.SetSummary(_summaryStat);
            _levelStats.Add(levelStatChallenge);

            option = GetOption(StatType.Puzzle);
            var puzzleProvider = new CounterStatProvider(CommonCounters.LevelPuzzlePass);
            var puzzleMedal = new MedalCalculator(puzzleProvider, comparators.EQUALS_OR_GREATER, option.BronzeLimit, option.SilverLimit, option.GoldLimit);
            var puzzleScore = new FixedCoinReward(puzzleMedal, baseMoneyReward);
            var puzzleStat = new DigitStat(StatType.Challenge, puzzleProvider, puzzleScore);
            var levelStatPuzzle = new LevelStat("Puzzle", puzzleLine, puzzleStat, puzzleMedal);

            levelStatPuzzle.SetSummary(_summaryStat);
            _levelStats.Add(levelStatPuzzle);

            option = GetOption(StatType.Danger);
            var dangerProvider = new CounterStatProvider(CommonCounters.LevelDangerPass);
            var dangerMedal = new MedalCalculator(dangerProvider, comparators.EQUALS_OR_GREATER, option.BronzeLimit, option.SilverLimit, option.GoldLimit);
            var dangerScore = new FixedCoinReward(dangerMedal, baseMoneyReward);
            var dangerStat = new DigitStat(StatType.Challenge, dangerProvider, dangerScore);
            var levelStatDanger = new LevelStat("Danger", dangeLine, dangerStat, dangerMedal);

            levelStatDanger.SetSummary(_summaryStat);
            _levelStats.Add(levelStatDanger);

            option = GetOption(StatType.NoDamage);
            var damageProvider = new CounterStatProvider(CommonCounters.LevelPlayerDamaged);
            // The no-damage row counts damage taken and differs from the others: a ZeroPerfect
            // reward of twice the base, an EQUALS medal comparator, a BoolStat labeled "Success"
            // or "Fail", and its own LevelStatNoDamage type bound to the StatLineUi2 line.
            var damageReward = new ZeroPerfect(baseMoneyReward * 2);
            var damageMedal = new MedalCalculator(damageProvider, comparators.EQUALS, option.BronzeLimit, option.SilverLimit, option.GoldLimit);
            var damageStat = new BoolStat(StatType.NoDamage, damageProvider, damageReward, "Success", "Fail");
            var levelStatDamage = new LevelStatNoDamage(noDamageLine, damageStat, damageMedal);

            levelStatDamage.SetSummary(_summaryStat);
            _levelStats.Add(levelStatDamage);
        }

        public void OnOpened()
        {
            // Starts the reveal. Update acts on input only after Process has set _opened, so after
            // Open the screen ignores the Use button until this runs.
            _processEn = Process();
            StartCoroutine(_processEn);
        }

        public void Open(Action callback = null, 
                         LevelStatConfig levelStatConfig = null)
        {
            // A config passed in replaces the serialized one, both for this open and for later
            // ones.
            if (levelStatConfig != null) _levelStatConfig = levelStatConfig;

            var condition = new Condition(StorageType.Shared, CommonCounters.LevelDeath, 0);
            // When the shared level-death counter passes the Condition test against 0, a shared
            // "no_death_achievment" value of 1 is claimed before the stats are built.
            if (condition.Test())
            {
                var reward = new Reward(StorageType.Shared, "no_death_achievment", 1);
                reward.Claim();
            }
            FinishParticles.Instance.Play();
            // Stats are built before the _onOpen listeners run and before the animation starts;
            // Process, InstantShow and Close all read _levelStats and _summaryStat.
            InitStats();
            _onOpen?.Invoke();
            _callback = callback;
            // The screen-fade block is held for the whole time the results are open, and Close
            // releases it.
            CommonBlocker.Block(CommonBlocks.ScreenFade);
            CleanUp();
            // The prompt stays hidden until Process finishes the reveal.
            _pressButton.SetActive(false);
            _anim.SetBool("show", true);
        }

        private void Close()
        {
            _opened = false;
            FinishParticles.Instance.Stop();
            // Previous-level items are dropped and the summary reward is claimed before the block
            // is lifted, and the caller's callback runs last.
            Storage.Instance.LoosePrevLevelItems();
            _summaryStat.ClaimReward();
            CommonBlocker.Unblock(CommonBlocks.ScreenFade);
            _anim.SetBool("show", false);
            if (_callback != null) _callback();
        }

        private void CleanUp()
        {
        }

        private void InstantShow()
        {
            if (_processEn != null)
            {
                // Stopping the coroutine keeps it from drawing rows or the summary again after
                // they have been shown in full.
                StopCoroutine(_processEn);
                _processEn = null;
            }

            foreach (LevelStat levelStat in _levelStats)
            {
                levelStat.InstantShow();
            }

            _summaryStat.InstantShow();

            _timeResult?.Show();
            _showingProcess = false;
        }
        private IEnumerator Process()
        {
            _opened = true;
            _showingProcess = true;

            // The wait after each row is 2.5 s, and 1.3 s after the last one; with seven rows the
            // summary appears 6 × 2.5 + 1.3 = 16.3 s after OnOpened.
            for (int i = 0; i < _levelStats.Count; i++)
            {
                _levelStats[i].Show();
                if (i < _levelStats.Count-1)
                {
                    yield return new WaitForSeconds(2.5f);
                } else
                {
                    yield return new WaitForSeconds(1.3f);
                }
            }

            _summaryStat.Show();
            _timeResult?.Show();
            _pressButton.SetActive(true);
            _showingProcess = false;
        }
    }
}
