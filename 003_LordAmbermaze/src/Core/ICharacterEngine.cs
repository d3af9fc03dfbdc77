using System;
using UnityEngine;

namespace LordAmbermaze.Core
{
	/// <summary>
	/// Carries out what a unit's behaviour decides in a turn. The spendAll flags end the unit's
	/// turn; without them only one of its moves is spent.
	/// </summary>
	public interface ICharacterEngine
	{
		bool MoveMade { get; }
		/// <summary>
		/// One cell the way the behaviour's MoveVector points.
		/// </summary>
		void Move(Action onMoveFinish = null, bool spendAll = true, bool noAccelerate = false);
		/// <summary>
		/// The whole MoveVector at once, over everything between.
		/// </summary>
		void Jump(Action onJumpFinish = null, bool spendAll = true, float delay = 0f);
		/// <summary>
		/// Attacks the way of MoveVector once every unit of the turn has started its move.
		/// </summary>
		void PrepareAttack(Action onAttack = null, bool spendAll = true);
		/// <summary>
		/// Attacks the way of MoveVector at once.
		/// </summary>
		void UrgentAttack();
		void Wait();
		void SpendMove(bool all);
		/// <summary>
		/// Waits on the unit that holds the way and follows it if it moves away.
		/// </summary>
		void TryConnect();
		void MetObstacle();
		void SubscribeOnMoveStart(Action action);
		void SubscribeOnMoveFinish(Action action);
		void UnSubscribeOnMoveFinish(Action action);
		void ChangeAttacker(IAttacker attacker);
		/// <summary>
		/// Takes the unit off the tile map for good.
		/// </summary>
		void CustomDestroy();
		/// <summary>
		/// Puts the unit on the tile map at its position moved by direction.
		/// </summary>
		void AddToBattleGround(Vector2 direction);
		/// <summary>
		/// Puts the unit on the tile map where it stands now.
		/// </summary>
		void OnChangePosition();
	}
}
