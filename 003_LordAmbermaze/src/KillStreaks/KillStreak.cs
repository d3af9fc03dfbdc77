/*
 * Counts kills of monsters that NeedBeKilled and resets the count when turns finish with no such
 * kill, notifying subscribers on each change.
 */
using System;
using LordAmbermaze.Battle;

namespace LordAmbermaze.KillStreaks
{
	public class KillStreak: IStat
	{
		private int _killStreak;
		private int _curStreakDelta;

		int Streak
		{
			get => _killStreak;
			set
			{
				_killStreak = value;
				_onChange?.Invoke();
			}
		}

		private int _streakDelta = 2;

		private Action _onChange;

		public void MonsterKilled(IMonster monster)
		{
			if (monster.NeedBeKilled)
			{
				Streak++;
				_curStreakDelta = _streakDelta;
			}
		}

		public void TurnFinished()
		{
			// After a kill the delta is 2, so the reset comes on the third TurnFinished with no
			// new kill.
			_curStreakDelta--;

			if (Streak > 0 && _curStreakDelta < 0)
				Streak = 0;
		}

		public int CurStat()
		{
			return Streak;
		}

		public void Subscribe(Action onChange)
		{
			_onChange += onChange;
		}
	}
}
