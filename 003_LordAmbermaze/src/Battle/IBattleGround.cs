using LordAmbermaze.Core;
using LordAmbermaze.Obstacles;
using UnityEngine;

namespace LordAmbermaze.Battle
{
	/// <summary>
	/// The tile map of one room. Positions are world positions of cell centres.
	/// </summary>
	public interface IBattleGround : ITileDetector
	{
		Transform BattleTransform { get; }
		Vector2 PlayerCurPos { get; }
		/// <summary>
		/// The cell the hero stands on once its current move is over.
		/// </summary>
		Vector2 PlayerNextPos { get; }
		/// <summary>
		/// What the floor holds under any unit: walls, pits, lakes, lava and the like.
		/// </summary>
		TileData GetGroundTileData(Vector2 position);
		IBattleCollider GetTileCharCollider(Vector2 position);
		/// <summary>
		/// The slot of a cell once every move started in this turn is over.
		/// </summary>
		SlotType CheckNextMovePos(Vector2 position);
		Vector2 GetNearAlwaysEmptyData(Vector2 position);
		Vector2 GetNearEmptyData(Vector2 position);
		void Register(IMonster monster);
		void RemoveObstacle(IObstacle obstacle);
	}
}
