/*
 * Checks the save and progress store (Storage) and the helpers built on it: Condition, Reward,
 * Price, Stat, SimpleSaver, UUID, PlayerState, the version label and the language initializer.
 * xUnit builds a new instance for each test, and every test starts from Storage.Instance as the
 * engine host provides it. Each test writes values through the store or a helper, then reads them
 * back as storage values, DataS fields or event counts collected with Listen. Persistence is
 * tested by saving to slot "save0", calling Host.Reset and reading the new Storage.Instance.
 * Dispose resets the static flags the tests change before the base reset runs.
 */
using System.Collections.Generic;
using System.Reflection;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Misc;
using LordAmbermaze.Player;
using LordAmbermaze.Stats;
using LordAmbermaze.UI.Admin;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using WELSANIA.Core.UUID;
using Xunit;

public class ProgressStoreTests : EngineTest, System.IDisposable
{

    /// <summary>
    /// PlayerState's mana and arrow switches and the AdminSettings flags are static, so a value a
    /// test leaves behind would carry into the next test unless it is reset here, before the base
    /// Dispose.
    /// </summary>
    void System.IDisposable.Dispose()
    {
        PlayerState.EnableMana();
        PlayerState.EnableArrowsSkills();
        AdminSettings.IS_DEMO = false;
        AdminSettings.IS_FOR_TESTERS = false;
        Dispose();
    }

    /// <summary>
    /// Drops, takes and the death bag all take an ItemPosition, and the reload test compares a
    /// loaded armour's position with == against a position built here from the same numbers.
    /// </summary>
    private static ItemPosition At(RoomPosition room, float x, float y) => new ItemPosition(room, new SerializableVector2(x, y));

    [Fact]
    public void ANewGameAssignsAndSubtractsOnTheStorageTypesCallersUse()
    {
        // The storage type named in a call need not match the one read back. The asserts below
        // treat Counters, Permanent, GameSave and Memory as one set of named values, and Session,
        // Coins, Resources and Stone as one gold value. A counter assigned before StartNew reads 0
        // after it.
        var storage = Storage.Instance;
        storage.Assign(StorageType.Counters, "door", 1);
        storage.StartNew();
        Assert.Equal(0, storage.Get("door"));

        // Assign adds rather than overwrites: 2 + 1 makes "P::fish" 3.
        storage.Assign(StorageType.Permanent, "P::fish", 2);
        storage.Assign(StorageType.GameSave, "P::fish", 1);
        Assert.True(storage.IsSet("P::fish") && storage.get(StorageType.Counters, "P::fish") == 3);
        // Subtracting 5 from 3 is expected to stop at 0, not -2.
        storage.Subtract(StorageType.Memory, "P::fish", 5);
        Assert.Equal(0, storage.Get("P::fish"));

        // 30 - 12 = 18 gold. EnoughAmount counts an equal amount as enough (18 passes) and a
        // larger one as not (19 fails).
        storage.Assign(StorageType.Session, ResType.Gold, 30);
        storage.Subtract(StorageType.Coins, ResType.Gold, 12);
        Assert.Equal(18, storage.get(StorageType.Resources, ResType.Gold));
        Assert.True(storage.EnoughAmount(StorageType.Stone, ResType.Gold, 18));
        Assert.False(storage.EnoughAmount(StorageType.Session, ResType.Gold, 19));

        // As the asserts read it, index 0 of what Listen returns counts how many times the event
        // fired.
        var itemsChanged = Listen(CommonEventList.ItemsChanged);
        // The item key "14" is read back as item id 14. The assign and the subtract each raise
        // ItemsChanged, so the count is 2 and one item is left.
        storage.Assign(StorageType.Item, "14", 2);
        storage.Subtract(StorageType.Item, "14", 1);
        Assert.Equal((1, 2), (storage.DataS.items.Get(14), itemsChanged[0]));
        Assert.True(storage.EnoughAmount(StorageType.Item, "14", 1));
        Assert.False(storage.EnoughAmount(StorageType.Item, "14", 2));
        Assert.True(storage.Test(StorageType.Item, "14", 1, comparators.gte));
        Assert.False(storage.Test(StorageType.Item, "15", 1, comparators.gte));
        // Taking 2 from a stock of 1 throws, and the next assert shows the stock is left at 1.
        Assert.ThrowsAny<System.Exception>(() => storage.Subtract(StorageType.Item, "14", 2));
        Assert.Equal(1, storage.DataS.items.Get(14));

        // A PlayerSkill value reads 0 until SkillsState.OnBought marks that skill bought, and 1 or
        // more after.
        Assert.True(storage.Test(StorageType.PlayerSkill, "3", 0, comparators.eq));
        Assert.False(storage.Test(StorageType.PlayerSkill, "3", 1, comparators.gte));
        storage.DataS.SkillsState.OnBought(3);
        Assert.True(storage.Test(StorageType.PlayerSkill, "3", 1, comparators.gte));
        Assert.False(storage.Test(StorageType.PlayerSkill, "3", 0, comparators.eq));

        // A PlayerState test on "Skill:lock:3" reads the counter of that name; the unset
        // "Skill:lock:4" fails the same test.
        storage.Assign(StorageType.Counters, "Skill:lock:3", 1);
        Assert.True(storage.Test(StorageType.PlayerState, "Skill:lock:3", 1, comparators.eq));
        Assert.False(storage.Test(StorageType.PlayerState, "Skill:lock:4", 1, comparators.gte));
    }

    [Fact]
    public void ASavedSlotWithItemsArmoursDropsAndTheDeathBagIsBackAfterARestart()
    {
        // Writes coins, items, a worn armour, dropped armours and consumables and a death bag,
        // saves to "save0", then checks that a fresh Storage after Host.Reset loads each of them.
        var room = new RoomPosition(1, 2, new SerializableVector2(3, 0));
        var storage = Storage.Instance;
        storage.Assign(StorageType.Coins, ResType.Gold, 25);
        storage.Assign(StorageType.Item, "7", 3);
        storage.DataS.armors.DressedArmors.Add(new ArmorData(5, 40));
        // Two armours with the same id and durability are dropped on different cells. Take is
        // expected to remove only the one at (2, 1), so the single armour left is the one at (1,
        // 1).
        storage.Drop(new ArmorData(9, 10), At(room, 1, 1));
        storage.Drop(new ArmorData(9, 10), At(room, 2, 1));
        storage.Take(new ArmorData(9, 10), At(room, 2, 1));
        storage.Drop(DropType.apple, At(room, 1, 1));
        storage.Drop(DropType.silver, At(room, 1, 1));
        storage.Take(DropType.apple, At(room, 1, 1));
        // The death bag holds 25 gold in this room; after the reload it is still placed there.
        storage.DropGoldOnDeath(At(room, 4, 4), 25);
        storage.Save("save0");

        // Host.Reset is expected to replace Storage.Instance. The asserts read the new instance
        // and its DataS, not the old storage object.
        Host.Reset();
        var loaded = Storage.Instance.DataS;

        Assert.NotSame(storage, Storage.Instance);
        Assert.Equal(25, Storage.Instance.get(StorageType.Coins, ResType.Gold));
        Assert.Equal(3, loaded.items.Get(7));
        Assert.Equal((5, 40), (loaded.armors.DressedArmors[0].Id, loaded.armors.DressedArmors[0].Durability));
        var armor = Assert.Single(loaded.armors.DroppedArmors.GetAllArmors(room));
        Assert.True(armor.ItemPosition == At(room, 1, 1));
        Assert.Equal(DropType.silver, Assert.Single(loaded.DroppedConsumables.GetAllConsumables(room)).Type);
        Assert.True(loaded.DroppedDeathBag.HaveDeathBagInRoom(room));

        // Taking the bag moves its 25 gold into DeathBagGold and removes the bag from the room.
        // Switching rooms then clears that gold to 0.
        Storage.Instance.OnDeathBagTake();
        Assert.Equal(25, Storage.Instance.DeathBagGold());
        Assert.False(loaded.DroppedDeathBag.HaveDeathBagInRoom(room));
        Storage.Instance.DeathBagOnSwitchRoom();
        Assert.Equal(0, Storage.Instance.DeathBagGold());
    }

    [Fact]
    public void RollbacksKeepPersistentCountersEstusAndTheDeathBagAndDropLevelProgress()
    {
        var storage = Storage.Instance;
        var room = new RoomPosition(0, 1, new SerializableVector2(0, 0));
        storage.Assign(StorageType.Counters, "chest", 1);
        storage.SaveCheckpoint();
        Assert.False(storage.IsSaveCheckpointNeed(storage.DataS));

        storage.Assign(StorageType.Counters, "chest", 1);
        storage.Assign(StorageType.Counters, "P::statue", 1);
        storage.Assign(StorageType.Counters, "LP::lever", 1);
        storage.SavePlayerState(1, 0, 0, 0, 0);
        storage.DropGoldOnDeath(At(room, 2, 2), 9);
        Assert.True(storage.IsSaveCheckpointNeed(storage.DataS));

        // The rollback undoes the second "chest" point (2 back to 1). It keeps "P::statue" and
        // "LP::lever" and the death bag, all set after the checkpoint. The test expects Estus 0
        // and CurHp 3 after it.
        storage.LooseProgressToCheckpoint();
        Assert.Equal((1f, 1f, 1f), (storage.Get("chest"), storage.Get("P::statue"), storage.Get("LP::lever")));
        Assert.Equal((0, 3f), (storage.DataS.Estus, storage.DataS.CurHp));
        Assert.True(storage.DataS.DroppedDeathBag.HaveDeathBagInRoom(room));

        // "chest" goes 1 → 2, is saved, then goes 2 → 3, and "P::statue" goes 1 → 2. LooseProgress
        // returns "chest" to the saved 2 and leaves the P:: key at 2.
        storage.Assign(StorageType.Counters, "chest", 1);
        storage.Save("save0");
        storage.Assign(StorageType.Counters, "chest", 1);
        storage.Assign(StorageType.Counters, "P::statue", 1);
        storage.LooseProgress();
        Assert.Equal((2f, 2f), (storage.Get("chest"), storage.Get("P::statue")));

        // LooseLevelProgress clears LP:: keys and LevelPlayTime but keeps P:: keys.
        storage.DataS.LevelPlayTime = 40;
        storage.LooseLevelProgress();
        Assert.Equal((0f, 2f, 0f), (storage.Get("LP::lever"), storage.Get("P::statue"), storage.DataS.LevelPlayTime));
    }

    [Fact]
    public void ConditionsPricesRewardsAndStatisticsActOnTheProgressStore()
    {
        var storage = Storage.Instance;
        var doorOpened = Listen("door:open");
        int claimed = 0;
        // AddMultiplier is private and is reached through reflection. Two calls with 2 turn the
        // 5-gold reward into 5 × 2 × 2 = 20 when claimed.
        var coins = new Reward(StorageType.Session, ResType.Gold, 5) { m_MyEvent = new UnityEvent() };
        coins.m_MyEvent.AddListener(() => claimed++);
        var addMultiplier = typeof(Reward).GetMethod("AddMultiplier", BindingFlags.Instance | BindingFlags.NonPublic);
        addMultiplier.Invoke(coins, new object[] { 2f });
        addMultiplier.Invoke(coins, new object[] { 2f });
        Assert.False(new Condition("door").Test());
        // Claiming the three rewards adds 20 gold and invokes the reward's UnityEvent once. It
        // sets the "door" counter to 1 and raises the "door:open" event once.
        Reward.Claim(new[] { coins, new Reward("door"), new Reward(StorageType.Event, "door:open") });

        Assert.Equal(20, storage.get(StorageType.Coins, ResType.Gold));
        Assert.Equal((1, 1), (claimed, doorOpened[0]));
        Assert.True(new Condition("door").Test());
        Assert.False(new Condition("door", 2).Test());
        Assert.Equal(1, new Condition("door").current_value);
        // Condition.Test with several conditions passes only if each one passes: "door" = 1 passes
        // both "≥ 1" and "< 2" but fails "≥ 2". A null array passes.
        Assert.True(Condition.Test(new Condition("door"), new Condition(StorageType.Counters, "door", 2, comparators.lt)));
        Assert.False(Condition.Test(new Condition("door"), new Condition("door", 2)));
        Assert.True(Condition.Test((Condition[])null));

        // A 25% sale on 10 gives 7.5, read back as 8. A 100% sale gives 0, and Add(5) gives 15.
        var price = new Price(StorageType.Coins, ResType.Gold, 10);
        var sale = price.CreateSalePrice(25);
        Assert.Equal((8f, 0f, 15f), (sale.GetAmount(), price.CreateSalePrice(100).GetAmount(), price.Add(5).GetAmount()));
        Assert.True(sale.EnoughAmount());
        // Spending the sale price takes 8 of the 20 gold, leaving 12, which is less than 15.
        sale.Spend();
        Assert.Equal(12, storage.get(StorageType.Coins, ResType.Gold));
        Assert.False(price.Add(5).EnoughAmount());
        // A price on a counter takes the value down: "door" goes from 1 to 0, so the condition
        // fails again.
        new Price("door", 1).Spend();
        Assert.False(new Condition("door").Test());
        storage.Assign(StorageType.Item, "7", 2);
        var potion = new Price(StorageType.Item, "7", 2);
        Assert.True(potion.EnoughAmount());
        potion.Spend();
        Assert.False(potion.EnoughAmount());

        // Each death adds to both the level key LP::Death and the lasting key P::Death. Losing
        // level progress clears only the LP:: one.
        Stat.PlayerDeath();
        Stat.PlayerDeath();
        Stat.SecretFound();
        Assert.Equal((2f, 2f, 1f), (storage.Get("LP::Death"), storage.Get("P::Death"), storage.Get("P::SecretFound")));
        storage.LooseLevelProgress();
        Assert.Equal((0f, 2f), (storage.Get("LP::Death"), storage.Get("P::Death")));
    }

    /// <summary>
    /// The object starts inactive so the private UnityEvent fields can be filled through reflection
    /// before SimpleSaver wakes. Host.Frame then runs one frame so its start-up code has run before
    /// the lever is returned.
    /// </summary>
    private static SimpleSaver Lever(UnityAction onSaved, UnityAction onAction)
    {
        var go = Inactive("Lever");
        var saver = go.AddComponent<SimpleSaver>();
        foreach (var (field, action) in new[] { ("_savedEvent", onSaved), ("_actionEvent", onAction) })
        {
            var unityEvent = new UnityEvent();
            unityEvent.AddListener(action);
            typeof(SimpleSaver).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(saver, unityEvent);
        }
        go.SetActive(true);
        Host.Frame();
        return saver;
    }

    [Fact]
    public void ASavedIdReplaysItsEventAfterARestartAndCountsUpToItsMaximum()
    {
        // A fresh lever does not fire its saved event. Two Do calls fire the action twice but
        // leave the stored value at 1.
        int saved = 0, acted = 0;
        var lever = Lever(() => saved++, () => acted++);
        Assert.Equal(0, saved);
        lever.Do();
        lever.Do();
        Assert.Equal((2, 1f), (acted, Storage.Instance.Get(lever.ID)));
        Storage.Instance.Save("save0");

        // A new lever built after the reset reads the saved value and fires its saved event once.
        Host.Reset();
        Lever(() => saved++, () => acted++);
        Assert.Equal(1, saved);

        // With counter_max 2, one save_id leaves the id unused. Three calls stop at 2 and mark it
        // used. save_id_unsafe goes past the cap to 3.
        var chest = new GameObject("Chest").AddComponent<UUID>();
        chest.counter_max = 2;
        chest.save_id();
        Assert.False(chest.used_id());
        chest.save_id();
        chest.save_id();
        Assert.True(chest.used_id());
        Assert.Equal(2, Storage.Instance.Get(chest.ID));
        chest.save_id_unsafe();
        Assert.True(chest.used_id(3));

        // force_registrate gives the copy an id of its own, so the original's count does not make
        // it used.
        var copy = Object.Instantiate(chest);
        copy.force_registrate();
        Assert.NotEqual(chest.ID, copy.ID);
        Assert.False(copy.used_id(1));
    }

    [Fact]
    public void PlayerStateSpendsAndRestoresManaArrowsAndEstusAndFiresItsEvents()
    {
        // Both switches are turned on first because they are static and another test may have left
        // them off.
        PlayerState.EnableMana();
        PlayerState.EnableArrowsSkills();
        var data = Storage.Instance.DataS;
        var spendArrow = Listen(EventList.SpendArrow);
        var arrowsRestored = Listen(EventList.ArrowsRestored);
        var estusRestored = Listen(EventList.EstusRestored);
        var manaDisabler = Listen(EventList.ManaDisablerChange);

        // The test expects 2 mana at the start: spending 2 succeeds and leaves 0, so a further 1
        // fails. Setting CurrentMana to 5 reads back as 2.
        Assert.True(PlayerState.TrySpendMana(2));
        Assert.False(PlayerState.TrySpendMana(1));
        Assert.Equal(0, data.CurMana);
        PlayerState.CurrentMana = 5;
        Assert.Equal(2, data.CurMana);
        // While mana is disabled, spending fails. The test expects ManaDisablerChange to have
        // fired twice, once for the disable and once for the enable.
        PlayerState.DisableMana();
        Assert.False(PlayerState.TrySpendMana(1));
        PlayerState.EnableMana();
        Assert.Equal(2, manaDisabler[0]);
        Assert.True(PlayerState.TrySpendMana(1));

        // Two arrows are expected at the start. RestoreArrows refills them to 2 and raises
        // ArrowsRestored once. While arrow skills are disabled, spending fails and the count stays
        // at 2.
        Assert.True(PlayerState.TrySpendArrows(2));
        Assert.False(PlayerState.TrySpendArrows(1));
        Assert.Equal((0, 2), (data.CurArrows, spendArrow[0]));
        PlayerState.RestoreArrows();
        Assert.Equal((2, 1), (data.CurArrows, arrowsRestored[0]));
        PlayerState.DisableArrowsSkills();
        Assert.False(PlayerState.TrySpendArrows(1));
        Assert.Equal(2, data.CurArrows);

        // One estus charge is expected at the start. Two RestoreEstus(true) calls leave 1 charge
        // and one EstusRestored event.
        Assert.True(PlayerState.TrySpendEstus());
        Assert.False(PlayerState.TrySpendEstus());
        PlayerState.RestoreEstus(true);
        PlayerState.RestoreEstus(true);
        Assert.Equal((1, 1), (data.Estus, estusRestored[0]));
        // With the "MaxEstus" counter at 3, the no-argument RestoreEstus fills to 3 without
        // raising EstusRestored again.
        Storage.Instance.Assign(StorageType.Counters, "MaxEstus", 3);
        PlayerState.RestoreEstus();
        Assert.Equal((3, 1), (data.Estus, estusRestored[0]));

        // Two 1.5 additions make OverHp 3 and raise OnHpChange twice, while CurHp stays 3.
        int hpChanges = 0;
        System.Action onHp = () => hpChanges++;
        PlayerState.OnHpChange += onHp;
        PlayerState.AddOverHp(1.5f);
        PlayerState.AddOverHp(1.5f);
        PlayerState.OnHpChange -= onHp;
        Assert.Equal((3f, 2, 3f), (data.OverHp, hpChanges, data.CurHp));
    }

    [Fact]
    public void TheVersionLabelAndTheSavedLanguageAreSetAtTheStart()
    {
        // Version is added to an inactive object that already has its TextMeshPro text, and the
        // text is read once the object is active. The demo and tester flags change the expected
        // suffix.
        string Label()
        {
            var go = Inactive("Version");
            var text = go.AddComponent<TextMeshProUGUI>();
            go.AddComponent<Version>();
            go.SetActive(true);
            return text.text;
        }
        Assert.Equal("v. " + Application.version + "g", Label());
        AdminSettings.IS_DEMO = true;
        Assert.Equal("v. " + Application.version + "dg", Label());
        AdminSettings.IS_FOR_TESTERS = true;
        Assert.Equal("v. " + Application.version + "devg", Label());

        // After PlayerPrefs "lang" is set to "ru", the BeforeSceneLoad initializers of
        // LanguageInitializer's assembly are expected to select that locale and record it in
        // MultiLocalization.
        Assert.Equal("en", MultiLocalization.Instance.pref_lang);
        PlayerPrefs.SetString("lang", "ru");
        Host.RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, typeof(LanguageInitializer).Assembly);
        Assert.Equal("ru", LocalizationSettings.SelectedLocale.Identifier.Code);
        Assert.Equal("ru", MultiLocalization.Instance.pref_lang);

        // A language code that is not set up ("xx") is expected to fall back to "en".
        PlayerPrefs.SetString("lang", "xx");
        LanguageInitializer.InitializeLanguage();
        Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
    }
}
