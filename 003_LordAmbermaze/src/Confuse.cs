using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze
{
	/// <summary>
	/// Включает/выключает визуальный эффект спутанности при состоянии Confuse на игроке
	/// Подписывается на события:
	/// EventList.ConfuseChange
	/// </summary>
	public class Confuse : MonoBehaviour
	{
		public GameObject effect;

		/// <summary>
		/// Waits one frame so the initial state is read after other components have set
		/// PlayerState.
		/// </summary>
		IEnumerator Start() // c задержкой, чтобы успели выполниться Start и OnEnable предыдущих компонентов
		{
			yield return null;
			OnChange();
		}

		void OnEnable()
		{
			EventManager.StartListening(EventList.ConfuseChange, OnChange);
		}

		void OnDisable()
		{
			EventManager.StopListening(EventList.ConfuseChange, OnChange);
		}

		/// <summary>
		/// Visual follows PlayerState.IsConfused only; it does not track the effect itself.
		/// </summary>
		void OnChange()
		{
			effect.SetActive(PlayerState.IsConfused);
		}
	}
}
