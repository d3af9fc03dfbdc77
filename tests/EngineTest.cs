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
        // ButtonWrap and InputManagerC keep their input state for the whole process too, and the reset
        // kills ButtonWrap's release-polling coroutine.
        var flags = BindingFlags.NonPublic | BindingFlags.Static;
        ((System.Collections.Generic.HashSet<string>)typeof(WELSANIA.Core.ButtonWrap).GetField("Buttons", flags).GetValue(null)).Clear();
        typeof(WELSANIA.Core.ButtonWrap).GetField("_waitProcess", flags).SetValue(null, null);
        foreach (System.Collections.DictionaryEntry axis in (System.Collections.IDictionary)typeof(WELSANIA.Core.ButtonWrap).GetField("AxisDict", flags).GetValue(null))
            axis.Value.GetType().GetField("last_input").SetValue(axis.Value, false);
        typeof(WELSANIA.Core.InputManagerC).GetField("player", flags).SetValue(null, null);
        WELSANIA.Core.CommonBlocker.UnblockAll();
        PlayerPrefs.DeleteAll();
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(DataDir))
            Directory.Delete(DataDir, true);
    }

    /// <summary>Runs frames until nothing waits any more, as the start does after each command.</summary>
    protected static void Settle()
    {
        Host.Frames(3);
        for (int i = 0; i < 600 && !Host.Idle; i++)
            Host.Frame();
    }

    /// <summary>Presses each action for one frame and settles, as the start's `press` does.</summary>
    protected static void Press(params string[] actions)
    {
        foreach (var action in actions)
        {
            Host.Press(action);
            Settle();
        }
    }

    /// <summary>The start's level: its managers, the HUD over the rooms and room 1 with the hero and its skill kit.</summary>
    protected static GameObject LoadRoom()
    {
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        GameScenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Init");
        Host.Run(1f);
        return GameObject.Find("Hero");
    }

    /// <summary>Counts the event's triggers (the next test starts with no listeners).</summary>
    protected static int[] Listen(string eventName)
    {
        var count = new int[1];
        WELSANIA.Core.EventManager.StartListening(eventName, () => count[0]++);
        return count;
    }

    /// <summary>An inactive object to fill in before it wakes, as a scene holds it.</summary>
    protected static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>Sets a serialized field as the scene file would, and hands the target back.</summary>
    protected static T Set<T>(T target, string field, object value)
    {
        GameScenes.Set(target, field, value);
        return target;
    }

    /// <summary>Sets serialized fields as the scene file would, and hands the target back.</summary>
    protected static T Set<T>(T target, params (string field, object value)[] values)
    {
        foreach (var (field, value) in values)
            Set(target, field, value);
        return target;
    }
}
