using LordAmbermaze.Obstacles;
using WELSANIA.Core;

namespace LordAmbermaze.Battle
{
	/// <summary>
	/// The turn keeper of a room, on the room root.
	/// </summary>
	public interface IBattleManager
	{
		IBattleGround BattleGround { get; }
		IBlocker Blocker { get; }
		/// <summary>
		/// True from the hero's move until the last unit of the turn has finished.
		/// </summary>
		bool IsTurnActive { get; }
		/// <summary>
		/// True once the room is cleared of the monsters that must be killed.
		/// </summary>
		bool IsSave();
		void Register(IMonster monster);
		void Unregister(IMonster monster);
		void Unregister(IObstacle obstacle);
	}
}
