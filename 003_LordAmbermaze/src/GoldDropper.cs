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
		/// Subscribes in Start with no matching unsubscribe, so the listener stays registered after
		/// the object is disabled or destroyed.
		/// </summary>
		void Start()
		{
			EventManager.StartListening(EventList.TurnFinished, DropGold);
		}

		private void DropGold()
		{
			Singleton<DropsManager>.Instance.CreateDrops(drops, transform.position, null, DropSource.none);
		}
	}
}
