/*
 * Tracks a unit's resistances and shows one shield visual per shield type while any resistance of
 * that type is held. BattleCollider asks it to absorb or reshape each hit and to predict
 * absorption. Turn ends go to resistances that count turns, which may then remove themselves
 * through Remove.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;
using LordAmbermaze.Effects;

namespace LordAmbermaze.BattleColliders
{
	[System.Serializable]
	public class ShieldPrefabs
	{
		public ShieldType ShieldType;
		public GameObject Shield;
	}

	public class ResistanceManager : MonoBehaviour
	{
		public bool ObstacleIgnoreResistanceEffects { get; private set; }
		[SerializeField]
		private ShieldPrefabs[] shields;
		Dictionary<ShieldType, GameObject> _shieldsDict = new Dictionary<ShieldType, GameObject>();
		Dictionary<ShieldType, GameObject> _apliedShieldsDict = new Dictionary<ShieldType, GameObject>();
		HashSet<IResistance> _resistances = new HashSet<IResistance>();

		public void Init(bool obstacleIgnoreResistanceEffects)
        {
			ObstacleIgnoreResistanceEffects = obstacleIgnoreResistanceEffects;
        }

		private void Awake()
		{
			if (shields != null && shields.Length > 0)
			{
				// ToDictionary throws if two entries share a ShieldType.
				_shieldsDict = shields.ToDictionary(shield => shield.ShieldType, shield => shield.Shield);
			}
		}

		void OnEnable()
		{
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
		}

		void OnDisable()
		{
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinish);
		}

		void OnTurnFinish()
		{
			foreach (var resistance in _resistances.ToArray())
			{
				if (resistance is ITurnable t)
				{
					t.OnTurnFinish();
				}
			}
		}

		internal void Add(IResistance resistance)
		{
			// The same instance is added only once; a second instance of an existing type is still
			// added but reuses that type's shield visual.
			if (_resistances.Contains(resistance)) return;
			_resistances.Add(resistance);
			if (_apliedShieldsDict.ContainsKey(resistance.Type))
			{
				_apliedShieldsDict[resistance.Type].SetActive(true);
			}
			else
			{
				if (_shieldsDict.TryGetValue(resistance.Type, out var go))
				{
					// A shield is created only for types listed in the inspector, and it is kept
					// afterwards, hidden and shown again rather than destroyed.
					var shield = Instantiate(go, transform.position, Quaternion.identity, transform);
					_apliedShieldsDict.Add(resistance.Type, shield);
				}
			}
		}

		internal bool Have(ShieldType shieldType)
		{
			return _resistances.Any(resistance => resistance.Type == shieldType);
		}

		internal void Remove(IResistance resistance)
		{
			_resistances.Remove(resistance);
			// The visual stays while any other resistance of the same type remains.
			if (_resistances.Any(res => res.Type == resistance.Type)) return;
			if (_apliedShieldsDict.TryGetValue(resistance.Type, out var shield))
			{
				shield.GetComponent<IPooledEffect>()?.Execute(null);
				shield.SetActive(false);
			}
		}

		internal bool OnGetHit(ref DamageDetails damageDetails)
		{
			var ignoreFullDamage = false;
			// Iterates a snapshot so resistances can be removed meanwhile; the first one that
			// absorbs ends the loop, and earlier ones may already have changed the damage.
			foreach (var resistance in _resistances.ToArray())
			{
				if (resistance.OnGetHit(ref damageDetails))
				{
					return true;
				}
			}
			return ignoreFullDamage;
		}

		internal bool WouldAbsorb(DamageDetails damageDetails)
		{
			return _resistances.Any(resistance => resistance.WouldAbsorb(damageDetails));
		}
	}
}
