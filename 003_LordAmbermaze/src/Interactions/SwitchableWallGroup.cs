/*
 * Applies one active state to all child walls and, when they are lowered, saves its UUID, marks
 * itself viewed and asks for the map marks to be updated.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
    public class SwitchableWallGroup : UUID
    {
        protected SwitchableWall[] walls;

        private void Awake()
        {
            // Children are collected once here; walls added later are not included.
            walls = GetComponentsInChildren<SwitchableWall>();
        }

        private void Start()
        {
            if (used_id())
            {
                SetViewed();
            }
        }

        private void SetViewed()
        {
            // While the SwitchableWall block is set, the viewed reward is not claimed.
            if (WELSANIA.Core.CommonBlocker.IsBlocked(CommonBlocks.SwitchableWall))
            {
                return;
            }
            new Reward(WELSANIA.Core.StorageType.Counters, ID + "_viewed").Claim();
        }

        public void SetActive(bool active)
        {
            // The wall sound plays only when lowering during the SwitchableWall block.
            if (WELSANIA.Core.CommonBlocker.IsBlocked(CommonBlocks.SwitchableWall) && !active)
            {
                SoundManager.PlaySound(SoundType.GROUND_WALL_1);
            }
            foreach (var wall in walls)
            {
                wall.SetActive(active);
            }

            if (!active)
            {
                TrySaveID();
                SetViewed();
                EventManager.TriggerEvent(EventList.UpdateMapMarks);
            }
        }
    }
}
