using System.Collections.Generic;
using LordAmbermaze.InteractableSlots;
using UnityEngine;

namespace LordAmbermaze.Core
{
	/// <summary>
	/// Reads the cells a unit would step on in one direction and judges them by the unit's rules.
	/// </summary>
	public interface ITileChecker
	{
		AInteractableSlots InteractableSlots { get; }
		/// <summary>
		/// Points the checker at the cells the unit covers once moved by direction.
		/// </summary>
		void UpdateChecker(Vector2 direction);
		bool CouldMove();
		/// <summary>
		/// The way is held by a unit that may still move away; the unit should wait on it.
		/// </summary>
		bool ShouldConnect();
		bool CouldAttack();
		bool HaveObstacle();
		IEnumerable<SlotType> GetObstacleSlots();
	}
}
