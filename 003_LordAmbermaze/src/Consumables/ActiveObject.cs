/*
 * Base for pickups and triggers: the player's 2D trigger entry calls the overridable Activate
 * hook, and save_id can be turned off per instance.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
	/// <summary>
	/// Активация объекта при пересечении коллайдера игрока
	/// </summary>
    public class ActiveObject : WELSANIA.Core.UUID.UUID
	{
		[SerializeField]
		private bool _isTutor;

        protected virtual void OnTriggerEnter2D(Collider2D collider) 
		{
			// Nothing activates while the PlayerDeath block is set.
			if (collider.CompareTag("Player") && !CommonBlocker.IsBlocked(CommonBlocks.PlayerDeath)) {
				Activate(collider);
			}
		}

		public override void save_id()
		{
			// Tutor instances skip the base save entirely.
			if (_isTutor)
				return;
			base.save_id();
		}

		/// <summary>
		/// Empty hook that subclasses override with the actual pickup effect.
		/// </summary>
		protected virtual void Activate(Collider2D collider)
		{
			
		}
	}
}
