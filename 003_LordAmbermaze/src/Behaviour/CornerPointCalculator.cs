/*
 * Picks, from a fixed set of marker transforms, the free one farthest from the player's next cell.
 * It remembers each pick so repeated calls hand out different cells until Clear runs.
 * _battleManager is set in Start, so calls need Start to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public class CornerPointCalculator : MonoBehaviour
	{
		public Transform[] transforms;
		private List<Vector2> occupied = new List<Vector2>();
		private BattleManager _battleManager;

		private void Start()
		{
			_battleManager = GetComponentInParent<BattleManager>();
		}

		public Vector2? GetEmptyFarCell(Vector2[] excludeVectors = null)
		{
			// Caller exclusions, earlier picks and the player's next cell are all ruled out; a
			// match means a distance approximately zero.
			var all_excludes = (excludeVectors ?? Array.Empty<Vector2>()).Concat(occupied).Concat(new[] { _battleManager.BattleGround.PlayerNextPos });
			var availablePoses = getAvailablePoses(all_excludes);
			var farestPoint = GetFarestPoint(availablePoses);
			// Null results are not stored; only real picks block later calls.
			if (farestPoint.HasValue)
				occupied.Add(farestPoint.Value);
			return farestPoint;
		}
		private Vector2? GetFarestPoint(IEnumerable<Vector2> points)
		{
			if (points.Count() == 0)
				return null;
			var playerPos = _battleManager.BattleGround.PlayerNextPos;
			return points.OrderByDescending(v => Vector2.Distance(v, playerPos)).First();
		}

		public void Clear()
		{
			occupied.Clear();
		}
		IEnumerable<Vector2> getAvailablePoses(IEnumerable<Vector2> excludeVectors)
		{
			var pos = _battleManager.BattleGround.PlayerNextPos;
			return transforms.Select(tr => (Vector2)tr.position).Where(pos => !IsExcluded(pos, excludeVectors));
		}
		bool IsExcluded(Vector2 pos, IEnumerable<Vector2> excludeVectors)
		{
			return excludeVectors.Any(exclude => Mathf.Approximately(Vector2.Distance(pos, exclude), 0));
		}
	}
}
