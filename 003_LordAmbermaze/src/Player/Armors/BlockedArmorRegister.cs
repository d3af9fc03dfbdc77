/*
 * Counts armor pieces registered as blocked and resets to zero on the Death event;
 * HaveBlockedArmor is true while the count is above zero. Unregistering has no floor, so unmatched
 * calls push the count below zero.
 */
using LordAmbermaze.Core;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Player.Armors
{
    public class BlockedArmorRegister
    {
        private int _blockedArmorsAmount;

        public bool HaveBlockedArmor()
        {
            return _blockedArmorsAmount > 0;
        }

        public void RegisterBlockedArmor()
        {
            _blockedArmorsAmount += 1;
        }

        public void UnregisterBlockedArmor()
        {
            _blockedArmorsAmount -= 1;
        }

        private void Clear()
        {
            _blockedArmorsAmount = 0;
        }

        public BlockedArmorRegister()
        {
            EventManager.StartListening(EventList.Death, Clear);
        }
    }
}
