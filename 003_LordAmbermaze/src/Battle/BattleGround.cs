using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Obstacles;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Battle
{
	/// <summary>
	/// The tile map of a room, on the room root. Units that move (monsters and the hero) are read
	/// from what they registered, the rest from the tags of the colliders on a cell. Cells are one
	/// unit wide and centred half a unit off the room root's grid lines.
	/// </summary>
	public class BattleGround : MonoBehaviour, IBattleGround
	{
		/// <summary>
		/// Tags in the order they win when several colliders share a cell.
		/// </summary>
		private static readonly (string tag, SlotType slot)[] TagSlots =
		{
			(Tags.Player, SlotType.Player),
			(Tags.Enemy, SlotType.Enemy),
			(Tags.Obstacle, SlotType.Obstacle),
			(Tags.Wall, SlotType.Wall),
			(Tags.Half, SlotType.Half),
			(Tags.Entrance, SlotType.Entrance),
			(Tags.Projectile, SlotType.Projectile),
			(Tags.Lava, SlotType.Lava),
			(Tags.Toxic, SlotType.Lava),
			(Tags.Lake, SlotType.Lake),
			(Tags.Pit, SlotType.Pit),
		};

		private static readonly HashSet<SlotType> UnitSlots = new HashSet<SlotType>
		{
			SlotType.Player, SlotType.Enemy, SlotType.Obstacle, SlotType.Projectile
		};

		private readonly List<IMonster> _monsters = new List<IMonster>();
		private readonly List<IObstacle> _obstacles = new List<IObstacle>();
		private readonly List<(SlotType slot, Vector2Int cell)> _tempObstacles = new List<(SlotType, Vector2Int)>();

		private IMoveConnector _playerConnector;
		private IBattleCollider _playerCollider;
		private bool _haveplayer;

		public Transform BattleTransform => transform;
		public Vector2 PlayerCurPos { get; private set; }
		public Vector2 PlayerNextPos { get; private set; }

		private void Awake()
		{
			GameMaster.BattleGround = this;
		}

		private void OnDestroy()
		{
			if (ReferenceEquals(GameMaster.BattleGround, this))
			{
				GameMaster.BattleGround = null;
			}
		}

		#region Registration

		public void RegisterPlayer(IMoveConnector connector, IBattleCollider collider, Vector2 position)
		{
			_playerConnector = connector;
			_playerCollider = collider;
			_haveplayer = true;
			PlayerCurPos = Snap(position);
			PlayerNextPos = PlayerCurPos;
		}

		/// <summary>
		/// The hero starts a move that ends on position.
		/// </summary>
		public void SetPlayerNextPos(Vector2 position)
		{
			PlayerNextPos = Snap(position);
		}

		/// <summary>
		/// The hero stands on position, after a move or when put there.
		/// </summary>
		public void SetPlayerPos(Vector2 position)
		{
			PlayerCurPos = Snap(position);
			PlayerNextPos = PlayerCurPos;
		}

		public void Register(IMonster monster)
		{
			if (monster != null && !_monsters.Contains(monster))
			{
				_monsters.Add(monster);
			}
		}

		public void Unregister(IMonster monster)
		{
			_monsters.Remove(monster);
		}

		public bool IsRegistered(IMonster monster) => _monsters.Contains(monster);

		public void Register(IObstacle obstacle)
		{
			if (obstacle != null && !_obstacles.Contains(obstacle))
			{
				_obstacles.Add(obstacle);
			}
		}

		public void RemoveObstacle(IObstacle obstacle)
		{
			_obstacles.Remove(obstacle);
		}

		/// <summary>
		/// Marks a cell as slotType until RemoveTempObstacle, e.g. a pit left by a fallen platform.
		/// </summary>
		public void AddTempObstacle(SlotType slotType, Vector2 position)
		{
			_tempObstacles.Add((slotType, Cell(position)));
		}

		public void RemoveTempObstacle(SlotType slotType, Vector2 position)
		{
			_tempObstacles.Remove((slotType, Cell(position)));
		}

		#endregion

		#region Cells

		/// <summary>
		/// The grid cell of a world position, counted from the room root: (0,0) is the cell whose
		/// centre is half a unit left and below the root.
		/// </summary>
		public Vector2Int Cell(Vector2 position)
		{
			return (position - (Vector2)transform.position).ToVector2Int();
		}

		public Vector2 CellToPos(Vector2Int cell)
		{
			return (Vector2)transform.position + cell.ToPosition();
		}

		/// <summary>
		/// The centre of the cell that holds position.
		/// </summary>
		public Vector2 Snap(Vector2 position) => CellToPos(Cell(position));

		/// <summary>
		/// The first and last cell of the room: the box around the colliders under the room root.
		/// </summary>
		public (Vector2Int min, Vector2Int max) GetCellBounds()
		{
			var colliders = GetComponentsInChildren<Collider2D>();
			if (colliders.Length == 0)
			{
				var cell = Cell(transform.position);
				return (cell, cell);
			}

			var min = new Vector2(float.MaxValue, float.MaxValue);
			var max = new Vector2(float.MinValue, float.MinValue);
			foreach (var collider in colliders)
			{
				var bounds = collider.bounds;
				min = Vector2.Min(min, bounds.min);
				max = Vector2.Max(max, bounds.max);
			}

			return (Cell(min + Vector2.one * 0.5f), Cell(max - Vector2.one * 0.5f));
		}

		#endregion

		#region Queries

		public TileData GetTileData(Vector2 coordinate) => GetTileData(coordinate, PlayerCurPos);

		/// <summary>
		/// The cell as it is once the moves started in this turn are over: monsters on the cells
		/// they move to and the hero on PlayerNextPos.
		/// </summary>
		public TileData GetNextTileData(Vector2 coordinate) => GetTileData(coordinate, PlayerNextPos);

		public SlotType CheckNextMovePos(Vector2 position) => GetNextTileData(position).slotType;

		public SlotType GetTileSlotType(Vector2 coordinate) => GetTileData(coordinate).slotType;

		public bool IsWall(Vector2 coordinate) => GetGroundTileData(coordinate).slotType == SlotType.Wall;

		public TileData GetGroundTileData(Vector2 position)
		{
			Vector2 pos = Snap(position);
			if (TryGetTempObstacle(pos, out SlotType tempSlot))
			{
				return new TileData(pos, null, tempSlot);
			}

			SlotType slot = SlotType.Empty;
			int best = int.MaxValue;
			foreach (var collider in Physics2D.OverlapPointAll(pos))
			{
				int index = TagIndex(collider);
				if (index >= 0 && index < best && !UnitSlots.Contains(TagSlots[index].slot))
				{
					best = index;
					slot = TagSlots[index].slot;
				}
			}

			return new TileData(pos, null, slot);
		}

		public IBattleCollider GetTileCharCollider(Vector2 position)
		{
			Vector2 pos = Snap(position);
			Vector2Int cell = Cell(pos);

			var unitTile = FindUnitTile(cell);
			if (unitTile?.BattleCollider != null)
			{
				return unitTile.BattleCollider;
			}

			if (_haveplayer && Cell(PlayerNextPos) == cell)
			{
				return _playerCollider;
			}

			var obstacleTile = FindObstacleTile(cell);
			if (obstacleTile?.BattleCollider != null)
			{
				return obstacleTile.BattleCollider;
			}

			foreach (var collider in Physics2D.OverlapPointAll(pos))
			{
				if (IsRegisteredUnit(collider))
				{
					continue;
				}

				var battleCollider = collider.GetComponent<IBattleCollider>();
				if (battleCollider != null && battleCollider != _playerCollider)
				{
					return battleCollider;
				}
			}

			return null;
		}

		public T CheckComponent<T>(Vector2 position) where T : class
		{
			foreach (var collider in Physics2D.OverlapPointAll(Snap(position)))
			{
				var component = collider as T ?? collider.GetComponent<T>();
				if (component != null)
				{
					return component;
				}
			}

			return null;
		}

		public List<T> CheckComponents<T>(Vector2 coordinate) where T : class
		{
			var result = new List<T>();
			foreach (var collider in Physics2D.OverlapPointAll(Snap(coordinate)))
			{
				var component = collider as T ?? collider.GetComponent<T>();
				if (component != null && !result.Contains(component))
				{
					result.Add(component);
				}
			}

			return result;
		}

		/// <summary>
		/// The nearest cell, position itself first, that holds nothing now and after this turn.
		/// </summary>
		public Vector2 GetNearEmptyData(Vector2 position)
		{
			return FindNear(position, pos =>
				GetTileData(pos).slotType == SlotType.Empty && CheckNextMovePos(pos) == SlotType.Empty);
		}

		/// <summary>
		/// The nearest cell, position itself first, that is empty and has no collider of any kind,
		/// so no button, trap or platform can change it.
		/// </summary>
		public Vector2 GetNearAlwaysEmptyData(Vector2 position)
		{
			return FindNear(position, pos =>
				CheckNextMovePos(pos) == SlotType.Empty && GetTileData(pos).slotType == SlotType.Empty
				&& Physics2D.OverlapPointAll(pos).Length == 0);
		}

		#endregion

		#region Inner

		private TileData GetTileData(Vector2 coordinate, Vector2 playerPos)
		{
			Vector2 pos = Snap(coordinate);
			Vector2Int cell = Cell(pos);

			if (TryGetTempObstacle(pos, out SlotType tempSlot))
			{
				return new TileData(pos, null, tempSlot);
			}

			var unitTile = FindUnitTile(cell);
			if (unitTile != null)
			{
				return unitTile;
			}

			if (_haveplayer && Cell(playerPos) == cell)
			{
				return new TileData(pos, _playerConnector, SlotType.Player, _playerCollider);
			}

			var obstacleTile = FindObstacleTile(cell);
			if (obstacleTile != null)
			{
				return obstacleTile;
			}

			Collider2D best = null;
			int bestIndex = int.MaxValue;
			foreach (var collider in Physics2D.OverlapPointAll(pos))
			{
				if (IsRegisteredUnit(collider))
				{
					continue;
				}

				int index = TagIndex(collider);
				if (index >= 0 && index < bestIndex)
				{
					bestIndex = index;
					best = collider;
				}
			}

			if (best == null)
			{
				return new TileData(pos, null, SlotType.Empty);
			}

			SlotType slot = TagSlots[bestIndex].slot;
			var battleCollider = UnitSlots.Contains(slot) ? best.GetComponent<IBattleCollider>() : null;
			return new TileData(pos, battleCollider?.GetMoveable(), slot, battleCollider);
		}

		private bool TryGetTempObstacle(Vector2 position, out SlotType slotType)
		{
			Vector2Int cell = Cell(position);
			foreach (var temp in _tempObstacles)
			{
				if (temp.cell == cell)
				{
					slotType = temp.slot;
					return true;
				}
			}

			slotType = SlotType.Empty;
			return false;
		}

		private TileData FindUnitTile(Vector2Int cell)
		{
			foreach (var monster in _monsters.ToArray())
			{
				if (monster == null || monster.Killed)
				{
					continue;
				}

				var tiles = monster.GetUpdatedTilesData();
				if (tiles == null)
				{
					continue;
				}

				foreach (var tile in tiles)
				{
					if (Cell(tile.pos) == cell)
					{
						return tile;
					}
				}
			}

			return null;
		}

		private TileData FindObstacleTile(Vector2Int cell)
		{
			foreach (var obstacle in _obstacles.ToArray())
			{
				if (obstacle is ITileObject tileObject && !(obstacle is Object o && o == null))
				{
					var tile = tileObject.GetTilesData().FirstOrDefault(t => Cell(t.pos) == cell);
					if (tile != null)
					{
						return tile;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Colliders of the hero and of registered monsters are read from the registrations, since
		/// they may be half way through a move.
		/// </summary>
		private bool IsRegisteredUnit(Collider2D collider)
		{
			if (_haveplayer && collider.CompareTag(Tags.Player))
			{
				return true;
			}

			var monster = collider.GetComponentInParent<IMonster>();
			return monster != null && _monsters.Contains(monster);
		}

		private static int TagIndex(Collider2D collider)
		{
			for (int i = 0; i < TagSlots.Length; i++)
			{
				if (collider.CompareTag(TagSlots[i].tag))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Looks at the cells ring by ring around position, up to the room size.
		/// </summary>
		private Vector2 FindNear(Vector2 position, System.Func<Vector2, bool> fits)
		{
			Vector2 start = Snap(position);
			var (min, max) = GetCellBounds();
			int maxRadius = Mathf.Max(max.x - min.x, max.y - min.y) + 1;
			for (int radius = 0; radius <= maxRadius; radius++)
			{
				for (int dy = -radius; dy <= radius; dy++)
				{
					for (int dx = -radius; dx <= radius; dx++)
					{
						if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) != radius)
						{
							continue;
						}

						Vector2 pos = start + new Vector2(dx, dy);
						if (fits(pos))
						{
							return pos;
						}
					}
				}
			}

			return start;
		}

		#endregion
	}
}
