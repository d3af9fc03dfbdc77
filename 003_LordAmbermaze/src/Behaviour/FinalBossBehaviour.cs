/*
 * Runs a turn-based boss fight that works through every attack pattern in shuffled cycles. Init
 * fetches the nine attack components, initialises them, maps each BossStage to one of them and
 * picks the first stage. Each MakeMove waits three calls, then runs the current pattern until its
 * Attack returns true. After each finished attack, the quiver and mana bush swap places and the
 * next stage comes off the queue. When a cycle's queue is empty, the boss is stunned and exposed
 * until hits resume it, and the third stop starts an ending cutscene chosen from the saved romance
 * counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Animations;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Effects;
using UnityEngine;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Vulnerability;
using UnityEngine.Localization;
using WELSANIA.Core;
using LordAmbermaze.Cutscenes;
using UnityEngine.Events;
using LordAmbermaze.DropRewards;
using UnityEngine.Tilemaps;
using Random = System.Random;

namespace LordAmbermaze.Behaviour
{
	public class FinalBossBehaviour: MonoBehaviour, IBehaviour
	{
		public Animator lord;
	
		public UnityEvent _finishEvent;
		/// <summary>
		/// Only one of the three cutscene triggers is checked per fight end; StartFinalCutscene
		/// picks it.
		/// </summary>
		public OnConditionDo finalCtusceneNoOne;
		public OnConditionDo finalCtuscenePart;
		public OnConditionDo finalCtusceneAll;
		public BattleCollider[] _bossColliders;
		public GameObject shield;
		public GameObject stun;
		public GameObject quiver;
		public GameObject manaBush;
		
		protected ICharacterEngine _characterEngine;
		protected ITileChecker _tileChecker;
		protected IMoveBehaviour _moveBehaviour;

		private BallsWaveCreator _waveCreator;
		private DancingAttack _dancingAttack;
		private CloudsCreator _cloudsCreator;
		private BatCreator _batCreator;
		private SuckCreator _suckCreator;
		private PewCreator _pewCreator;
		private BomberCreator _bomberCreator;
		private PlumpCreator _plumpCreator;
		private ElectroSpikesCreator _electroSpikesCreator;
		
		private BossStage _stage = BossStage.Bomber;

		public Vector2 MoveVector { get; private set; }
		public int MovesRemain { get; private set; }

		private Dictionary<BossStage, IAttackPattern> attackPatternsDict;
		/// <summary>
		/// The list order has no effect, because it is shuffled before each cycle is queued.
		/// </summary>
		private List<BossStage> attackPatternList = new()
		{
			BossStage.Plump, 
			BossStage.Bats, 
			BossStage.Bomber, 
			BossStage.Clouds, 
			BossStage.CreateBalls, 
			BossStage.Dancing, 
			BossStage.Pew, 
			BossStage.Suck,
			BossStage.ElectroSpikes
		};
		/// <summary>
		/// needWait starts true, so the first attack only comes on the third MakeMove call.
		/// </summary>
		private bool needWait = true;
		private int curWait = 0;
		private int maxWait = 3;
		/// <summary>
		/// Only SelectNewPatternRandom reads this history of the last stages.
		/// </summary>
		private Queue<BossStage> lastAttacks = new();
		/// <summary>
		/// Holds the stages left in the current cycle; when it is empty after an attack, the battle
		/// stops.
		/// </summary>
		private Queue<BossStage> attacksQueue = new();
		private AttackDifficulty currentDifficulty = AttackDifficulty.easy;
		
		private bool activeBattle = true;
		/// <summary>
		/// hittedTimes counts hits toward the next resume and is reset on each resume, while
		/// sumHittedTimes never resets and caps resumes.
		/// </summary>
		private int hittedTimes;
		private int sumHittedTimes;
		private int stoppedTimes;


		public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
		{
			_characterEngine = characterEngine;
		
			_waveCreator = GetComponent<BallsWaveCreator>();
			_dancingAttack = GetComponent<DancingAttack>();
			_cloudsCreator = GetComponent<CloudsCreator>();
			_batCreator = GetComponent<BatCreator>();
			_suckCreator = GetComponent<SuckCreator>();
			_pewCreator = GetComponent<PewCreator>();
			_bomberCreator = GetComponent<BomberCreator>();
			_plumpCreator = GetComponent<PlumpCreator>();
			_electroSpikesCreator = GetComponent<ElectroSpikesCreator>();
			
			_waveCreator.Init();
			_dancingAttack.Init();
			_cloudsCreator.Init();
			_batCreator.Init();
			_suckCreator.Init();
			_pewCreator.Init();
			_bomberCreator.Init();
			_plumpCreator.Init();
			_electroSpikesCreator.Init();
		
			// Every stage in attackPatternList has an entry, so looking up _stage in MakeMove
			// finds a pattern for any queued stage.
			attackPatternsDict = new Dictionary<BossStage, IAttackPattern>()
			{
				{ BossStage.CreateBalls, _waveCreator },
				{ BossStage.Dancing, _dancingAttack },
				{ BossStage.Clouds, _cloudsCreator },
				{ BossStage.Bats, _batCreator },
				{ BossStage.Suck, _suckCreator },
				{ BossStage.Pew, _pewCreator },
				{ BossStage.Bomber, _bomberCreator },
				{ BossStage.Plump, _plumpCreator },
				{ BossStage.ElectroSpikes, _electroSpikesCreator },
			};

			// This fills the queue with the first shuffled cycle and takes one stage off it,
			// leaving eight queued.
			SelectNewPattern();
		}

		/// <summary>
		/// Refills only when the queue is empty, and each refill moves the difficulty one step
		/// toward hard and then stays there. Because Init refills once, the first cycle already
		/// runs one step above easy.
		/// </summary>
		void TryRefreshAttacksPatterns()
		{
			if (attacksQueue.Count == 0)
			{
				attackPatternList.Shuffle();
				foreach (var attack in attackPatternList)
				{
					attacksQueue.Enqueue(attack);
				}

				if (currentDifficulty != AttackDifficulty.hard)
				{
					currentDifficulty += 1;
				}
			}
		}

		public void OnKillBoss()
		{
			// The kill flag is stored before the achievement checks run.
			new Reward(StorageType.GameSave, "final_boss_killed",1).Claim();
			CheckRomancing();
		}

		private bool IsAllRomanced()
		{
			// All seven counters are compared with 3 using the Condition's default comparator,
			// while IsNoOneRomanced uses Smaller on the same keys.
			return Condition.Test(
				new Condition(StorageType.GameSave, "merch_romancing_give", 3),
				new Condition(StorageType.GameSave, "warion_romancing_give", 3),
				new Condition(StorageType.GameSave, "sculptor_romancing_give", 3),
				new Condition(StorageType.GameSave, "witch_romancing_give", 3),
				new Condition(StorageType.GameSave, "miner_romancing_give", 3),
				new Condition(StorageType.GameSave, "icy_romancing_give", 3),
				new Condition(StorageType.GameSave, "fisher_romancing_give", 3)
			);
		}
		
		private bool IsNoOneRomanced()
		{
			return Condition.Test(
				new Condition(StorageType.GameSave, "merch_romancing_give", 3, comparators.Smaller),
				new Condition(StorageType.GameSave, "warion_romancing_give", 3, comparators.Smaller),
				new Condition(StorageType.GameSave, "sculptor_romancing_give", 3, comparators.Smaller),
				new Condition(StorageType.GameSave, "witch_romancing_give", 3, comparators.Smaller),
				new Condition(StorageType.GameSave, "miner_romancing_give", 3, comparators.Smaller),
				new Condition(StorageType.GameSave, "icy_romancing_give", 3, comparators.Smaller),
				new Condition(StorageType.GameSave, "fisher_romancing_give", 3, comparators.Smaller)
			);
		}

		private void StartFinalCutscene()
		{
			// The all-romanced case is tested first, then no-one, and any other mix falls through
			// to the partial cutscene.
			if (IsAllRomanced())
			{
				finalCtusceneAll.check();
				return;
			}

			if (IsNoOneRomanced())
			{
				finalCtusceneNoOne.check();
				return;
			}

			finalCtuscenePart.check();
		}
		
		private void CheckRomancing()
		{
			// The three achievement checks are independent, so one call can claim any of them.
			if (IsAllRomanced())
			{
				new Reward(StorageType.GameSave, "all_romanced_ach", 1).Claim();
			}
			
			if (IsNoOneRomanced()) 
			{
				new Reward(StorageType.GameSave, "no_one_romanced_ach", 1).Claim();
			}
			
			// The perfect achievement needs the saved player-damage counter to equal 0.
			if (new Condition(StorageType.GameSave, "P::PlayerDamaged", 0, comparators.Equal).Test())
			{
				new Reward(StorageType.GameSave, "perfect_ach", 1).Claim();
			}
		}

		private void SelectNewPatternRandom()
		{
			// The outgoing stage is queued before the pick, so it is excluded along with the two
			// before it.
			lastAttacks.Enqueue(_stage);
			if (lastAttacks.Count > 3)
			{
				lastAttacks.Dequeue();
			}
			
			// The random pick leaves out the last up to three stages and None.
			_stage = Utils.GetRandomEnumValue(lastAttacks.ToArray().Append(BossStage.None).ToArray());
		}
		
		private void SelectNewPattern()
		{
			TryRefreshAttacksPatterns();
			if (attacksQueue.Count > 0)
			{
				_stage = attacksQueue.Dequeue();
			}
		}

		/// <summary>
		/// Trace with maxWait 3: calls 1 and 2 only raise curWait, and call 3 resets it and runs
		/// the pattern. A pattern may span several calls until Attack returns true, which re-arms
		/// the three-call wait.
		/// </summary>
		public virtual void MakeMove()
		{
			if (!activeBattle) return;
			
			if (needWait)
			{
				curWait++;
				if (curWait >= maxWait)
				{
					curWait = 0;
					needWait = false;
				}
				else
				{
					return;
				}
			}
			
			var attack = attackPatternsDict[_stage];
			attack.SetAttackDifficulty(currentDifficulty);

			if (attack.Attack())
			{
				needWait = true;

				// The last attack of a cycle stops the battle instead of refilling the queue, so
				// the swap and the new cycle only come when ResumeBattle runs.
				if (attacksQueue.Count == 0)
				{
					if (activeBattle)
					{
						StopBattle();
					}
					return;
				}

				ChangeUtilityCells();
				SelectNewPattern();
			}
		}

		public void OnHit()
		{
			hittedTimes++;
			sumHittedTimes++;
			// Every three hits resume the battle while the total stays below 9. So hits 3 and 6
			// resume it, and the ninth hit leaves it stopped.
			if (hittedTimes > 2 && sumHittedTimes < 9)
			{
				ResumeBattle();
				hittedTimes = 0;
			}
		}

		private void ResumeBattle()
		{
			stun.SetActive(false);
			SetBattleState(true);
			// The queue is empty here, so this starts a new shuffled cycle at a higher difficulty.
			// needWait is still set, which gives three calls of pause first.
			SelectNewPattern();
		}

		private void StopBattle()
		{
			SetBattleState(false);

			stoppedTimes++;
			// The third stop, reached after three full cycles, starts the ending cutscene.
			if (stoppedTimes > 2)
			{
				StartFinalCutscene();
			}
		}

		private void SetBattleState(bool active)
		{
			activeBattle = active;
			// Stopping always shows the stun, while an active state hides it only while fewer than
			// five hits have landed in total.
			if (sumHittedTimes < 5 || !active)
			{
				stun.SetActive(!active);
			}
			shield.SetActive(active);
			foreach (var bossCollider in _bossColliders)
			{
				// The colliders are invincible while the battle runs and can be hit only while it
				// is stopped.
				bossCollider.invincible = active;
			}
		}

		private void ChangeUtilityCells()
		{
			// Swaps the two objects' positions through a temporary copy, then plays an effect at
			// each new spot and restarts the mana bush drop.
			var temp = quiver.transform.position;
			quiver.transform.position = manaBush.transform.position;
			manaBush.transform.position = temp;
			
			Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, quiver.transform.position);
			Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, manaBush.transform.position);
			
			manaBush.GetComponentInChildren<ManaBushDrop>().Start();
		}

		protected virtual void Attack()
		{
			_characterEngine.UrgentAttack();
		}
	
		protected void Move()
		{

		}

		public bool Wait()
		{
			return false;
		}

		public void OnMoveDone()
		{

		}

		public void SpendMove(bool all = false)
		{

		}

		public void RefreshMoveSteps()
		{

		}

		public void OnChangeState(bool active)
		{

		}
	}
}
