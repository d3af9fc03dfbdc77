using System;
using LordAmbermaze.Battle;

namespace LordAmbermaze.KillStreaks
{
	/// <summary>
	/// A battle statistic fed by kills and turn ends; subscribers hear of every change.
	/// </summary>
	public interface IStat
	{
		void MonsterKilled(IMonster monster);
		void TurnFinished();
		int CurStat();
		void Subscribe(Action onChange);
	}
}
