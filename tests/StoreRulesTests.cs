/*
 * Checks the depot's store rules against one BaseStorage created at the start. Rewards add
 * resources, run their UnityEvent once per claim, or raise a named event. Conditions compare
 * stored values. Prices check and spend amounts.
 */
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using Xunit;

public class StoreRulesTests : EngineTest
{
    [Fact]
    public void ConditionsPricesAndRewardsActOnTheStore()
    {
        var storage = new GameObject("Storage").AddComponent<BaseStorage>();
        int claimed = 0, heard = 0;
        EventManager.StartListening("door:open", () => heard++);
        var reward = new BaseReward(StorageType.Resources, ResType.Gold, 10) { m_MyEvent = new UnityEvent() };
        reward.m_MyEvent.AddListener(() => claimed++);
        reward.Claim();
        // An Event reward with amount 0 raises "door:open" through the EventManager, which the
        // heard counter sees.
        new BaseReward(StorageType.Event, "door:open", 0).Claim();
        storage.Assign(StorageType.Counters, "keys", 2);

        Assert.Equal(10, storage.get(StorageType.Resources, ResType.Gold));
        Assert.Equal(1, claimed);
        Assert.Equal(1, heard);
        // Test passes only when every condition holds: keys is 2, which equals 2 and is less than
        // 3.
        Assert.True(BaseCondition.Test(new[]
        {
            new BaseCondition(StorageType.Counters, "keys", 2),
            new BaseCondition(StorageType.Counters, "keys", 3, comparators.lt)
        }));
        // Keys is 2, so neither 3 nor 1 matches and the whole test fails.
        Assert.False(BaseCondition.Test(new[]
        {
            new BaseCondition(StorageType.Counters, "keys", 3),
            new BaseCondition(StorageType.Counters, "keys", 1)
        }));
        // A null condition list counts as met.
        Assert.True(BaseCondition.Test((BaseCondition[])null));

        var price = new BasePrice(StorageType.Resources, ResType.Gold, 4);
        Assert.True(price.EnoughAmount());
        // Spending the 4-gold price twice takes 8 of the 10 gold, so 2 remain and a further 4 is
        // no longer enough.
        BasePrice.Spend(new[] { price, price });
        Assert.Equal(2, storage.get(StorageType.Resources, ResType.Gold));
        Assert.False(price.EnoughAmount());
        new BasePrice(StorageType.Statistics, "keys", 1).Spend();
        Assert.Equal(1, new BaseCondition(StorageType.Statistics, "keys", 0).get_current_value());
        Assert.True(new BaseCondition(StorageType.Counters, "keys", 2, comparators.NotEqual).Test());
        // Spending an Event price throws, and checking an unknown statistic throws.
        Assert.Throws<System.Exception>(() => new BasePrice(StorageType.Event, "keys", 1).Spend());
        Assert.Throws<System.Exception>(() => new BasePrice(StorageType.Statistics, "kills", 1).EnoughAmount());
    }
}
