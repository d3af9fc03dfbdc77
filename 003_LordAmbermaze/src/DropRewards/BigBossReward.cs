/*
 * Spawns the boss money payout when its owner dies. OnDeathEvent calls CreateReward, which asks
 * the DropsManager singleton for the fancy boss money effect at this object's position, passing
 * the three inspector values. The override replaces the base CreateReward entirely, so the base's
 * chest-cost drop and UnityEvent do not run.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class BigBossReward : ChestDropReward, IHaveOnDeathEvent
    {
        public float minDelay = 0.05f;
        public int maxCoins = 999;
        public int goldAmount = 10;
        
        private Vector2[] _dropDirections = new []
        {
            new Vector2(-1.5f, -1.5f),
            new Vector2(-1.5f, -0.5f),
            new Vector2(-1.5f, 0.5f),
            new Vector2(-1.5f, 1.5f),
            new Vector2(1.5f, -1.5f),
            new Vector2(1.5f, -0.5f),
            new Vector2(1.5f, 0.5f),
            new Vector2(1.5f, 1.5f),
            new Vector2(-0.5f, 1.5f),
            new Vector2(0.5f, 1.5f),
            new Vector2(-0.5f, -1.5f),
            new Vector2(0.5f, -1.5f)
        };

        public override void CreateReward()
        {
            Singleton<DropsManager>.Instance.CreateFancyBossMoney(transform.position, goldAmount,maxCoins, minDelay);
        }

        public void OnDeathEvent()
        {
            CreateReward();
        }
    }
}
