/*
 * When the object starts, adds one new OnceFullResistance to the ResistanceManager found on this
 * object or its children.
 */
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
	public class OnceFullResistanceActivator : MonoBehaviour
	{
		ResistanceManager _resistanceManager;

		private void Start()
		{
			_resistanceManager = transform.GetComponentInChildren<ResistanceManager>();
			_resistanceManager.Add(new OnceFullResistance(_resistanceManager));
		}
	}
}
