/*
 * Declares a zone with Init and a HashSet of integer tiles, so no tile is listed twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IColliderZone
	{
		void Init();
		HashSet<Vector2Int> Tiles { get; }
	}
}
