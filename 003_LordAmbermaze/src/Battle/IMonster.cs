/*
 * Declares a battle unit: type checks, kill-state flags, a position, a bool-returning Init that
 * takes the battle manager, movement calls, death and debuff hooks, and a list of TileData.
 */
using System.Collections.Generic;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Battle
{
	public interface IMonster
	{
		bool IsObject();
		bool Boss { get; }
		bool IsMonster();
		bool Killed { get; }
		Vector2 CurPos { get; }
		bool ShouldBeKilled { get; }
		bool NeedBeKilled { get; }
		bool Init(IBattleManager battleManager);
		void MakeMove();
		void AllMovementsStarted();
		void RefreshMoveSteps();
		void Unregister();
		void OnDeath();
		void AddDebuff(DebuffDetails debuffDetails);
		List<TileData> GetUpdatedTilesData();
	}
}
