/*
 * Declares a movement behaviour that exposes MoveVector and MovesRemain. Init sets it up with a
 * transform, a character engine and a tile checker, and move, wait and step calls then drive it.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public interface IBehaviour
	{
		Vector2 MoveVector { get; }
		int MovesRemain { get; }
		void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker);
		void MakeMove();
		bool Wait();
		void OnMoveDone();
		void SpendMove(bool all);
		void RefreshMoveSteps();
		void OnChangeState(bool active);
	}
}
