/*
 * Spawns a bush's mana rewards: each ManaDropReward is given this transform in Start.
 */
using UnityEngine;

namespace LordAmbermaze.DropRewards{
    public class ManaBushDrop: MonoBehaviour
    {
        [SerializeField]
        protected SimpleDrop[] _drops;
        [SerializeField]
        private ManaDropReward[] _manaDrops;

        public void Start()
        {
            foreach (ManaDropReward d in _manaDrops)
            {
                d.Init(transform);
            }
        }
        public virtual void CreateReward(int currentCharges)
        {
            // The charge count is used directly as an array index, so it must be within
            // _manaDrops.
            _manaDrops[currentCharges].CreateReward();
        }

        internal void Init(int currentCharges)
        {
        }
    }
}
