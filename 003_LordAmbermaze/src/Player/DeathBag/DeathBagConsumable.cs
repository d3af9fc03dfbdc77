/*
 * Pickup object for a death bag. Init turns the bag's gold into a backpack gold reward. When a
 * collider tagged Player activates it, the reward is claimed, storage is told the bag was taken,
 * and the object is hidden.
 */
using LordAmbermaze.Consumables;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.State;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Player.DeathBag
{
    public class DeathBagConsumable : ActiveObject
    {
        private Reward _reward;

        internal void Init(DeathBag bag)
        {
            _reward = new Reward(StorageType.Backpack, WELSANIA.Core.ResType.Gold, bag.GoldAmount);
        }

        protected override void Activate(Collider2D collider)
        {
            // Before Init there is no reward, so any activation is ignored.
            if (_reward == null)
            {
                return;
            }
            if (!collider.CompareTag("Player"))
            {
                return;
            }

            SoundManager.PlaySound(SoundType.NewResource);
            save_id();
            _reward.Claim();
            Storage.Instance.OnDeathBagTake();
            gameObject.SetActive(false);
        }
    }
}
