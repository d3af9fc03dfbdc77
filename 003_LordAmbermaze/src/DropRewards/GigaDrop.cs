/*
 * When the owning object dies, spawns a random drop of the configured SimpleDrop's type and amount
 * at its current position through the DropsManager singleton.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class GigaDrop : MonoBehaviour, IHaveOnDeathEvent, IDropReward
    {
        [SerializeField]
        private SimpleDrop _drop;

        public void OnDeathEvent()
        {
            CreateReward();
        }

        public void CreateReward()
        {
            Singleton<DropsManager>.Instance.CreateDropRand(_drop._dropType, (Vector2) transform.position, _drop._amount, true);
        }
    }
}
