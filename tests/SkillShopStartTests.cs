using System.Linq;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.UI.Skills;
using UnityEngine;
using WELSANIA.Core;
using Xunit;

/// <summary>The start's skill shop with its slot groups.</summary>
public class SkillShopStartTests : EngineTest
{
    private static GameObject Slots(string path) => GameObject.Find("Canvas/SkillsShop/Slots/" + path);

    [Fact]
    public void ShopSlotGroupsLightForTheSelectedKindAndShowABoughtSkillInItsSlot()
    {
        LoadRoom();
        EventManager.TriggerEvent(EventList.OpenSkillsShop);
        Settle();
        // The first card, the sword's, lights the sword's slots; the shield sits in the first common slot, the next one is free.
        Assert.True(Slots("Sword/Selected") != null && Slots("Common/Selected") == null);
        Assert.Equal((9, false), (Slots("Common/Slot2").GetComponent<SkillSlotSetupUI>().Skill.Id, Slots("Common/Slot3/Image") != null));

        // The lightning, the last common card, is bought: it takes the free common slot, which shows it.
        foreach (var _ in Enumerable.Range(0, 4))
            Press("MoveHorizontal+");
        Assert.True(Slots("Common/Selected") != null && Slots("Sword/Selected") == null);
        Storage.Instance.Assign(StorageType.Coins, ResType.Gold, 3);
        Press("Use");
        Press("Use");
        Assert.Equal(14, Slots("Common/Slot3").GetComponent<SkillSlotSetupUI>().Skill.Id);
        Assert.NotNull(Slots("Common/Slot3/Image"));
    }
}
