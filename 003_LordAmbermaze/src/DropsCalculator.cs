/*
 * Splits a coin amount over drop positions, filled in order, each holding at most four coins worth
 * up to 12 in all; whatever those coins cannot cover is returned as leftover and marked by an
 * extra bag drop on the first position.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze
{
	public class DropsCalculator
	{
		public struct Drop
		{
			public Vector2 Position;
			public List<DropType> Coins;
		}

		public List<Drop> CalculateDropsDestribution(int amount, IEnumerable<Vector2> availablePoses, out int leftover)
		{
			var drops = new List<Drop>();
			var positions = availablePoses.ToList();
			var maxCoinsPerMonster = 4;
			var dropCellsCount = Mathf.Min(positions.Count, amount);
			var remaining = amount;
			for (var i = 0; remaining > 0 && i < dropCellsCount; i++)
			{
				// Spreads what remains evenly over the cells still unfilled, capped at 12: 10 over
				// 3 cells gives shares of 4, 3 and 3.
				var coinsForThisToken = Mathf.Min(Mathf.CeilToInt((float)remaining / (dropCellsCount - i)), 12);
				var coins = ConvertAmountToCoinsLimitedByCount(coinsForThisToken, maxCoinsPerMonster);
				var generated = coins.Sum(c => CoinValue(c));
				drops.Add(new Drop
				{
					Position = positions[i],
					Coins = coins
				});
				remaining -= generated;
			}

			leftover = remaining;

			// For 50 over 2 cells, each cell gets 12, which leaves 26 here.
			if (leftover > 0)
			{
				drops.Add(new Drop
				{
					Position = positions[0],
					Coins = new List<DropType> { DropType.bag }
				});
			}

			return drops;
		}

		private List<DropType> ConvertAmountToCoinsLimitedByCount(int amount, int maxCount)
		{
			var coins = new List<DropType>();
			// Greedy: gold (3) first, then silver (2), then bronze (1), so a share of 4 becomes
			// gold plus bronze.
			while (amount > 0 && coins.Count < maxCount)
			{
				if (amount >= 3)
				{
					coins.Add(DropType.gold);
					amount -= 3;
				}
				else if (amount >= 2)
				{
					coins.Add(DropType.silver);
					amount -= 2;
				}
				else
				{
					coins.Add(DropType.bronze);
					amount--;
				}
			}

			return coins;
		}

		private int CoinValue(DropType type)
		{
			return type switch
			{
				DropType.bronze => 1,
				DropType.silver => 2,
				DropType.gold => 3,
				_ => 0,
			};
		}
	}
}
