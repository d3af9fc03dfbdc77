/*
 * Drives BaseStorage directly: counters and resources change through Assign and Subtract, are read
 * through get, EnoughAmount and Test, and are saved to and loaded from files under
 * persistentDataPath. Each test adds its own storage component through Storage and works on the
 * static Instance. Slots are named "save" plus a number, and separate metadata files decide which
 * slot a Load without a name reads.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using Xunit;

public class SaveStoreTests : EngineTest
{
    /// <summary>
    /// The method returns the static Instance as it stands after the component has been added.
    /// </summary>
    private BaseStorage Storage()
    {
        new GameObject("Storage").AddComponent<BaseStorage>();
        return BaseStorage.Instance;
    }

    [Fact]
    public void CountersAndResourcesSaveToASlotAndLoadBack()
    {
        var storage = Storage();
        int counterEvents = 0;
        // The listener counts door counter events, and two are expected: one for the assign and
        // one for the subtract.
        EventManager.StartListening("counters:door", () => counterEvents++);
        storage.Assign(StorageType.Counters, "door", 2);
        // Subtracting 5 from 2 stops at 0 instead of going negative, and gold at 30 minus 12
        // leaves 18, so 18 counts as enough and 19 does not.
        storage.Subtract(StorageType.Counters, "door", 5);
        storage.Assign(StorageType.Resources, ResType.Gold, 30);
        storage.Subtract(StorageType.Resources, ResType.Gold, 12);

        Assert.Equal(2, counterEvents);
        Assert.Equal(0, storage.get(StorageType.Counters, "door"));
        Assert.Equal(18, storage.get(StorageType.Resources, ResType.Gold));
        Assert.True(storage.EnoughAmount(StorageType.Resources, ResType.Gold, 18));
        Assert.False(storage.EnoughAmount(StorageType.Resources, ResType.Gold, 19));

        // Assign adds to the stored value, so 0 plus 3 gives 3.
        storage.Assign(StorageType.Counters, "door", 3);
        Assert.True(storage.Test(StorageType.Counters, "door", 3, comparators.gte));
        storage.Save("save1");
        // The data is replaced with an empty object before Load, so the values can only come from
        // the file; get with one argument reads counters.
        storage.Data = new BaseDataS();
        storage.Load<BaseDataS>("save1");

        Assert.Equal(3, storage.get("door"));
        Assert.Equal(18, storage.get(StorageType.Resources, ResType.Gold));
    }

    [Fact]
    public void SubtractingFromAnUnsetCounterLeavesItAtZero()
    {
        var storage = Storage();
        storage.Subtract(StorageType.Counters, "door", 2);
        Assert.Equal(0, storage.get(StorageType.Counters, "door"));
    }

    [Fact]
    public void RollbackKeepsPersistentCountersAndDropsLevelProgress()
    {
        var storage = Storage();
        // chest is 1 at the checkpoint and 2 afterwards, and LooseProgress puts it back to 1 but
        // keeps the P:: and LP:: counters made after the checkpoint; LooseLevelProgress then
        // clears only the LP:: counter.
        storage.Assign(StorageType.Counters, "chest", 1);
        storage.SaveCheckpoint(storage.Data, "save0");
        storage.Assign(StorageType.Counters, "chest", 1);
        storage.Assign(StorageType.Counters, "P::statue", 1);
        storage.Assign(StorageType.Counters, "LP::lever", 1);
        Assert.True(storage.IsSaveCheckpointNeed(storage.Data));

        storage.LooseProgress();
        Assert.Equal(1, storage.get("chest"));
        Assert.Equal(1, storage.get("P::statue"));
        Assert.Equal(1, storage.get("LP::lever"));

        storage.LooseLevelProgress();
        Assert.Equal(0, storage.get("LP::lever"));
        Assert.Equal(1, storage.get("P::statue"));
    }

    [Fact]
    public void SlotMetadataPicksTheSlotAndDeleteRemovesIt()
    {
        var storage = Storage();
        storage.Assign(StorageType.Counters, "kills", 7);
        storage.Save("save2");
        // The metadata for slot save2 is written next to its save, and its level reads back as 2.
        storage.WriteMetaSave(new MetaSave(System.DateTime.Now, 1, 2, 30f, "save2"));
        Assert.True(storage.have_save("save2"));
        Assert.Equal(2, storage.LoadMetaData("save2").level);
        Assert.True(BaseStorage.HaveAutosave());

        // Slot 3 has no save, so the Load without a name falls back to save2, and kills is 7
        // again.
        PlayerPrefs.SetInt("CurrentSaveSlot", 3);
        storage.Data = new BaseDataS();
        storage.Load<BaseDataS>();
        Assert.Equal(7, storage.get("kills"));

        // DeleteSave takes the slot number and removes both the save and its metadata.
        storage.DeleteSave(2);
        Assert.False(storage.have_save("save2"));
        Assert.Null(storage.LoadMetaData("save2"));
    }

    [Fact]
    public void LoadWithoutACurrentSaveTakesTheSlotSavedLast()
    {
        // Slot 1 saves one kill and slot 2 two; slot 1's meta is then made an hour older.
        var storage = Storage();
        foreach (var slot in new[] { 1, 2 })
        {
            storage.Assign(StorageType.Counters, "kills", 1);
            storage.Save("save" + slot);
            storage.WriteMetaSave(new MetaSave(System.DateTime.Now, 1, 1, 0f, "save" + slot));
        }
        // After slot 1's metadata is backdated, slot 2's is the newest, so a Load without a name
        // reads kills 2.
        File.SetLastWriteTimeUtc(Path.Combine(Application.persistentDataPath, "save1.meta"), System.DateTime.UtcNow.AddHours(-1));

        PlayerPrefs.SetInt("CurrentSaveSlot", 3);
        storage.Data = new BaseDataS();
        storage.Load<BaseDataS>();
        Assert.Equal(2, storage.get("kills"));
    }

    [Fact]
    public void ABinaryFormatterSaveIsReadWhenNoMessagePackSaveExists()
    {
        // Writes a save0.file in the BinaryFormatter format with one counter, and Load reads it
        // back.
        var old = new BaseDataS();
        old.counters.Add("old_key", 4);
        Directory.CreateDirectory(DataDir);
        using (var fs = File.Create(Path.Combine(Application.persistentDataPath, "save0.file")))
            new BinaryFormatter().Serialize(fs, old);

        var storage = Storage();
        storage.Load<BaseDataS>("save0");
        Assert.Equal(4, storage.get("old_key"));
    }

    [Fact]
    public void SpendingMoreThanStoredThrowsAndLeavesTheAmount()
    {
        var storage = Storage();
        storage.Assign(StorageType.Resources, ResType.Crystal, 2);
        // An overdraw throws, and the stored 2 stays.
        Assert.ThrowsAny<System.Exception>(() => storage.Subtract(StorageType.Resources, ResType.Crystal, 3));
        Assert.Equal(2, storage.get(StorageType.Resources, ResType.Crystal));
        Assert.False(storage.Test(StorageType.Resources, ResType.Crystal, 1, comparators.gte));
    }
}
