using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh player with its own data folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        // A new process would start with no listeners and no hero systems. This comes first, as
        // GameMaster's first use makes the save store, which the reset then drops.
        typeof(LordAmbermaze.Player.State.GameMaster)
            .GetField("_playerSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.Reset();
        ((System.Collections.IDictionary)typeof(WELSANIA.Core.EventManager)
            .GetField("EventDictionary", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Host.DataPath = DataDir;
        Host.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        WELSANIA.Core.CommonBlocker.UnblockAll();
        PlayerPrefs.DeleteAll();
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(DataDir))
            Directory.Delete(DataDir, true);
    }

    /// <summary>An inactive object to fill in before it wakes, as a scene holds it.</summary>
    protected static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }
}
