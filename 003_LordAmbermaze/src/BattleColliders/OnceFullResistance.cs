/*
 * Absorbs every hit. At the first turn end after it has absorbed one, it schedules its own removal
 * after 0.05 seconds.
 */
using LordAmbermaze.Damage;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.BattleColliders
{
	public class OnceFullResistance : IResistance, ITurnable
	{
		private bool ignoreFullDamage = true;
		ResistanceManager _manager;
		bool _used;

		public ShieldType Type => ShieldType.TurnsFullResistance;

		public OnceFullResistance (ResistanceManager manager)
        {
			_manager = manager;
        }

		public bool OnGetHit(ref DamageDetails damageDetails)
		{
			_used = true;
			return ignoreFullDamage;
		}

		/// <summary>
		/// Unlike OnGetHit, this does not mark it used, so predictions leave it in place.
		/// </summary>
		public bool WouldAbsorb(DamageDetails damageDetails) => ignoreFullDamage;

		public void OnTurnFinish()
		{
			if (_used)
			{
				Utils.SetTimeOut(() => _manager.Remove(this), 0.05f);
			}
		}
	}
}
