using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.KillStreaks;
using LordAmbermaze.Monsters;
using LordAmbermaze.Obstacles;
using LordAmbermaze.TurnableObjects;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LordAmbermaze.Battle
{
	/// <summary>
	/// Runs the turns of a room. After each move of the hero every registered monster, then every
	/// turnable object, makes its move; once all moves and attacks are over TurnFinished is raised,
	/// and RoomCleared the first time no monster that must be killed is left.
	/// </summary>
	public class BattleManager : MonoBehaviour, IBattleManager
	{
		/// <summary>
		/// Blocks that attacks, pushes and skills hold while they play; the turn ends after them.
		/// </summary>
		private static readonly Blocks[] ActionBlocks =
		{
			Blocks.Attack, Blocks.Attacks, Blocks.Fight, Blocks.Battle, Blocks.Other, Blocks.MOVES,
			Blocks.AnimationBlock, Blocks.Push, Blocks.Skill, Blocks.PlayerSkill, Blocks.All
		};

		private readonly List<IMonster> _monsters = new List<IMonster>();
		private readonly List<IObstacle> _obstacles = new List<IObstacle>();
		private readonly List<ITurnableObject> _turnableObjects = new List<ITurnableObject>();

		private BattleGround _battleGround;
		private IBlocker _blocker;
		private bool _timeStopped;
		private bool _roomCleared;

		public event Action OnRoomCleared;

		public IBattleGround BattleGround => Ground;
		public IBlocker Blocker => _blocker ??= GetComponentInParent<IBlocker>() ?? gameObject.AddComponent<Blocker>();
		public bool IsTurnActive { get; private set; }

		private BattleGround Ground => _battleGround ??=
			GetComponent<BattleGround>() ?? GetComponentInChildren<BattleGround>() ?? gameObject.AddComponent<BattleGround>();

		public bool IsSave() => _roomCleared;

		private void Awake()
		{
			_ = Ground;
			_ = Blocker;
		}

		private void Start()
		{
			GetComponentInChildren<IBattlePlayer>()?.Init(this);

			// Objects that others stand on or rely on are set up before the monsters.
			var monsters = GetComponentsInChildren<IMonster>()
				.OrderByDescending(m => m is DestructibleObject d && d.priorityInit)
				.ToArray();
			foreach (var monster in monsters)
			{
				Register(monster);
			}

			foreach (var obstacle in GetComponentsInChildren<IObstacle>())
			{
				Register(obstacle);
			}

			foreach (var turnableObject in GetComponentsInChildren<ITurnableObject>())
			{
				Register(turnableObject);
			}

			StartCoroutine(CheckRoomClearedNextFrame());
		}

		#region Registration

		public void Register(IMonster monster)
		{
			if (monster == null || _monsters.Contains(monster))
			{
				return;
			}

			if (monster.Init(this))
			{
				NonInitRegister(monster);
			}
		}

		/// <summary>
		/// Adds a monster whose Init has already run, see InitMonster.
		/// </summary>
		public void NonInitRegister(IMonster monster)
		{
			if (monster == null || _monsters.Contains(monster))
			{
				return;
			}

			_monsters.Add(monster);
			Ground.Register(monster);
			if (_roomCleared && monster.NeedBeKilled)
			{
				_roomCleared = false;
			}
		}

		public void InitMonster(IMonster monster)
		{
			monster?.Init(this);
		}

		public void Unregister(IMonster monster)
		{
			_monsters.Remove(monster);
			Ground.Unregister(monster);
			if (!IsTurnActive)
			{
				CheckRoomCleared();
			}
		}

		public void Register(IObstacle obstacle)
		{
			if (obstacle == null || _obstacles.Contains(obstacle))
			{
				return;
			}

			if (obstacle.Init(this))
			{
				_obstacles.Add(obstacle);
				Ground.Register(obstacle);
			}
		}

		public void Unregister(IObstacle obstacle)
		{
			_obstacles.Remove(obstacle);
			Ground.RemoveObstacle(obstacle);
		}

		public void Register(ITurnableObject turnableObject)
		{
			if (turnableObject == null || _turnableObjects.Contains(turnableObject))
			{
				return;
			}

			turnableObject.Init(this);
			_turnableObjects.Add(turnableObject);
		}

		#endregion

		#region Turn

		/// <summary>
		/// Runs the turn that follows a move, attack or wait of the hero.
		/// </summary>
		public void MakeTurn()
		{
			if (IsTurnActive)
			{
				return;
			}

			IsTurnActive = true;
			StatsManager.NewTurn();
			if (!_timeStopped)
			{
				MoveUnits();
			}

			StartCoroutine(FinishTurn());
		}

		/// <summary>
		/// The hero was put on another cell by force.
		/// </summary>
		public void OnPlayerPushed(Vector2 position)
		{
			Ground.SetPlayerPos(position);
		}

		/// <summary>
		/// While time is stopped the hero moves alone; turns still finish.
		/// </summary>
		public void StopTime()
		{
			_timeStopped = true;
		}

		public void ResumeTime()
		{
			_timeStopped = false;
		}

		private void MoveUnits()
		{
			var monsters = _monsters.ToArray();
			var turnableObjects = _turnableObjects.Where(IsOn).ToArray();

			foreach (var monster in monsters.Where(IsActive))
			{
				monster.RefreshMoveSteps();
			}

			foreach (var turnableObject in turnableObjects)
			{
				turnableObject.RefreshMoveSteps();
			}

			foreach (var monster in monsters.Where(IsActive))
			{
				monster.MakeMove();
			}

			foreach (var monster in monsters.Where(IsActive))
			{
				monster.AllMovementsStarted();
			}

			foreach (var turnableObject in turnableObjects.Where(IsOn))
			{
				turnableObject.MakeMove();
			}
		}

		private IEnumerator FinishTurn()
		{
			do
			{
				yield return null;
			}
			while (IsBusy());

			IsTurnActive = false;
			EventManager.TriggerEvent(EventList.TurnFinished);
			StatsManager.TurnFinished();
			CheckRoomCleared();
		}

		/// <summary>
		/// A unit of the room is still moving, or an attack, push or skill still holds its block.
		/// </summary>
		private bool IsBusy()
		{
			if (GetComponentsInChildren<CharacterEngine>().Any(engine => engine.IsBusy))
			{
				return true;
			}

			if (GetComponentsInChildren<Mover>().Any(mover => mover.IsMoving))
			{
				return true;
			}

			return ActionBlocks.Any(Blocker.IsBlocked);
		}

		private IEnumerator CheckRoomClearedNextFrame()
		{
			yield return null;
			if (!IsTurnActive)
			{
				CheckRoomCleared();
			}
		}

		private void CheckRoomCleared()
		{
			if (_roomCleared || _monsters.Any(monster => IsActive(monster) && monster.NeedBeKilled))
			{
				return;
			}

			_roomCleared = true;
			EventManager.TriggerEvent(EventList.RoomCleared);
			OnRoomCleared?.Invoke();
		}

		private bool IsActive(IMonster monster)
		{
			return IsAlive(monster) && !monster.Killed && _monsters.Contains(monster);
		}

		/// <summary>
		/// A turnable object takes steps while its object is on.
		/// </summary>
		private static bool IsOn(ITurnableObject turnableObject)
		{
			return IsAlive(turnableObject) && (!(turnableObject is Component c) || c.gameObject.activeInHierarchy);
		}

		private static bool IsAlive(object unit)
		{
			return unit != null && !(unit is Object o && o == null);
		}

		#endregion
	}
}
