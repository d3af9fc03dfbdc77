/*
 * Declares tile queries by coordinate: slot type, tile data, a wall check, and component lookups.
 * The class constraint makes null a legal return from CheckComponent.
 */
using UnityEngine;
using LordAmbermaze.Damage;
using System.Collections.Generic;

namespace LordAmbermaze.Core
{
	public interface ITileDetector
	{
		SlotType GetTileSlotType(Vector2 coordinate);
		TileData GetTileData(Vector2 coordinate);
		T CheckComponent<T>(Vector2 position) where T : class;
		List<T> CheckComponents<T>(Vector2 coordinate) where T : class;
		bool IsWall(Vector2 coordinate);
	}
}
