using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze
{
	/// <summary>
	/// Включает/выключает эффект отключения магии на игроке при времени (если CouldUseMana возвращает false)
	/// Подписывается на события:
	/// EventList.ManaDisablerChange
	/// </summary>
	public class DisableManaEffect : MonoBehaviour
	{
		public GameObject effect;

		/// <summary>
		/// Waits one frame so the initial state reflects PlayerState after other Start and OnEnable
		/// calls.
		/// </summary>
		IEnumerator Start() // c задержкой, чтобы успели выполниться Start и OnEnable предыдущих компонентов
		{
			yield return null;
			OnChange();
		}

		void OnEnable()
		{
			EventManager.StartListening(EventList.ManaDisablerChange, OnChange);
		}

		void OnDisable()
		{
			EventManager.StopListening(EventList.ManaDisablerChange, OnChange);
		}

		void OnChange()
		{
			// Effect is shown when mana cannot be used, hence the negation.
			effect.SetActive(!PlayerState.CouldUseMana);
		}
	}
}
