/*
 * Declares GetTilesData, which returns an enumerable of TileData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface ITileObject
	{
		IEnumerable<TileData> GetTilesData();
	}
}
