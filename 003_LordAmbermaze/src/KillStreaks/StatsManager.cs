/*
 * Static facade for stats; as written, CurStat always returns 0 and every other method returns
 * without doing anything.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;

namespace LordAmbermaze.KillStreaks
{
	public static class StatsManager
	{
		static StatsManager()
		{
		}

		public static int CurStat()
		{
			return 0;
		}

		public static void Subscribe(Action onChange)
		{
		}

		public static void MonsterKilled(IMonster monster)
		{
		}

		public static void NewTurn()
		{
		}

		public static void TurnFinished()
		{
		}
	}
}
