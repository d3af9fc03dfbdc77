/*
 * Holds the debuffs found among the unit's objects and activates them by type. It lets the active
 * ones alter incoming damage and forwards turn-finish and movement-start events to debuffs that
 * implement the matching turn interfaces. BattleCollider calls Add and OnGetHit, and the event
 * manager drives the turn callbacks only while this component is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using LordAmbermaze.Damage;

namespace LordAmbermaze.BattleColliders
{
	[System.Serializable]
	public class DebuffPrefabs
	{
		public CharacterDebuffType DebuffType;
		public GameObject Debuff;
	}

	public class CharacterDebuffManager : MonoBehaviour, IHaveOnDeathEvent
	{
		List<ICharacterDebuff> _characterDebuffs = new List<ICharacterDebuff>();
		private void Awake()
		{
			// The search starts from the parent, so debuffs on sibling objects are collected; each
			// is initialised once here.
			_characterDebuffs = transform.parent.GetComponentsInChildren<ICharacterDebuff>().ToList();
			foreach (var debuff in _characterDebuffs)
			{
				debuff.Init();
			}
		}

		public void OnGetHit(ref DamageDetails damageDetails)
		{
			foreach (var debuff in _characterDebuffs)
			{
				// Inactive debuffs are skipped, and active ones may change the damage in list
				// order, each one seeing the previous one's result.
				if (debuff is ITakeHit h && h.Active)
				{
					h.OnGetHit(ref damageDetails);
				}
			}
		}

		void OnEnable()
		{
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
            EventManager.StartListening(EventList.BeforeMovementStart, OnTurnStart);
		}

		void OnDisable()
		{
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinish);
            EventManager.StopListening(EventList.BeforeMovementStart, OnTurnStart);
		}

		void OnTurnFinish()
		{
			foreach (var debuff in _characterDebuffs)
			{
				if (debuff is ITurnable t)
				{
					t.OnTurnFinish();
				}
			}
		}

		void OnTurnStart()
		{
			foreach (var debuff in _characterDebuffs)
			{
				if (debuff is ITurnStarter t)
				{
					t.OnTurnStart();
				}
			}
		}

		private ICharacterDebuff GetCharacterDebuff(CharacterDebuffType debuffType)
		{
			return _characterDebuffs.FirstOrDefault(characterDebuff => characterDebuff.Type == debuffType);
		}

		internal void Add(DebuffDetails debuffDetails)
		{
			// Only the first debuff of the given type is activated, and an unknown type is
			// ignored.
			GetCharacterDebuff(debuffDetails.DebuffType)?.Activate(debuffDetails);
		}

		internal bool Have(CharacterDebuffType debuffType)
		{
			var debuff = GetCharacterDebuff(debuffType);
			if (debuff == null) return false;
			return debuff.Active;
		}

		internal void Remove(ICharacterDebuff characterDebuff)
		{
		}

		public void OnDeathEvent()
		{
			gameObject.SetActive(false);
		}
	}
}
