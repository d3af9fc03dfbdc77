/*
 * When the object starts, gives the ResistanceManager found on this object or its children a
 * damage cap of maxDamage, which is set in the inspector and defaults to 1.
 */
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
	public class ReducedDamageResistanceActivator : MonoBehaviour
	{
		ResistanceManager _resistanceManager;
		[SerializeField]

		int maxDamage = 1;

		private void Start()
		{
			_resistanceManager = transform.GetComponentInChildren<ResistanceManager>();
			_resistanceManager.Add(new ReducedDamageResistance(maxDamage));
		}
	}
}
