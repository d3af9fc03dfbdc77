/*
 * Absorbs every hit for a set number of turn ends: with turns set to 2, the first end leaves 1 and
 * the second leaves 0, which schedules removal after 0.05 seconds.
 */
using LordAmbermaze.Damage;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.BattleColliders
{
	public class TurnsFullResistance : IResistance, ITurnable
	{
		private bool ignoreFullDamage = true;
		ResistanceManager _manager;
		int _turns;

		public ShieldType Type => ShieldType.TurnsFullResistance;

		public TurnsFullResistance (ResistanceManager manager, int turns)
        {
			_manager = manager;
			_turns = turns;
        }

		public bool OnGetHit(ref DamageDetails damageDetails)
		{
			return ignoreFullDamage;
		}

		public void OnTurnFinish()
		{
			_turns--;
			if (_turns < 1)
			{
				Utils.SetTimeOut(() => _manager.Remove(this), 0.05f);
			}
		}
	}
}
