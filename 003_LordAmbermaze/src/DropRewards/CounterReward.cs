/*
 * On its owner's death, passes the whole inspector-assigned Reward array to Reward.Claim in a
 * single call.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class CounterReward:MonoBehaviour,IHaveOnDeathEvent, IDropReward
    {
        [SerializeField] public Reward[] _rewards;

        public void OnDeathEvent()
        {
            CreateReward();
        }

        public virtual void CreateReward()
        {
            Reward.Claim(_rewards);
        }
    }
}
