using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using UnityEngine;

namespace LordAmbermaze
{
	/// <summary>
	/// Дроп золота по завершении хода
	/// Подписывается на события:
	/// EventList.TurnFinished
	/// </summary>
	public class GoldDropper : MonoBehaviour
	{
		[SerializeField] private DropRewards.SimpleDrop[] drops;

		/// <summary>
		/// Subscribes in Start; the listener is removed when the object is destroyed.
		/// </summary>
		void Start()
		{
			EventManager.StartListening(EventList.TurnFinished, DropGold);
		}

		void OnDestroy()
		{
			EventManager.StopListening(EventList.TurnFinished, DropGold);
		}

		private void DropGold()
		{
			Singleton<DropsManager>.Instance.CreateDrops(drops, transform.position, null, DropSource.none);
		}
	}
}
