// The start: plays the host's part. It sets the data folder, runs the game's start-up methods, registers the
// scenes the game loads, loads the first one and then reads typed commands, one a line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELSANIA.Core;

public static class Program
{
    public static int Main(string[] args)
    {
        // Takes the data folder from the first argument if one is given, or else uses "save";
        // GetFullPath resolves a relative folder against the working directory.
        Host.DataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        // Echoes every engine log line; plain logs print bare, and any other type is prefixed, as
        // in "[Warning] text".
        Application.logMessageReceived += (text, trace, type) =>
            Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
        // Finds the game's assembly through one of its types, so the initialize methods are looked
        // up in the game's code rather than in this start-up code.
        var game = typeof(KeyMultiLocalization).Assembly;

        // The order copies the engine's start-up: before-scene-load methods run before any scene
        // is registered or loaded, and after-scene-load methods run once the first scene is
        // loaded. Settle then lets that scene's start-up finish before the first command is read.
        Host.RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, game);
        Scenes.Register();
        SceneManager.LoadScene(Scenes.First);
        Host.RunInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad, game);
        Settle();

        string line;
        // The loop ends when a quit has been requested or when input runs out, so piping in a
        // command file stops at its end.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Splits the line into the command word and everything after it. A blank line gives no
            // parts and is skipped without an echo; the argument is trimmed, so extra spaces
            // before it do no harm.
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "press":
                    // A direction name becomes its movement axis with a sign, so the Up direction
                    // presses the vertical axis plus "+". Any other word is passed on unchanged as
                    // an action name.
                    Host.Press(Directions.TryGetValue(arg, out var axis) ? axis : arg);
                    break;
                case "click":
                    Click(arg);
                    break;
                case "wait":
                    // Parses with the invariant culture, so "0.5" is read the same on every
                    // locale.
                    Host.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                // Only show, quit and unknown commands use continue; these skip the Settle call,
                // while press, click and wait are followed by it.
                case "show":
                    Show();
                    continue;
                case "quit":
                    // After this call the loop condition is checked again and tests
                    // Host.QuitRequested.
                    Application.Quit();
                    continue;
                default:
                    Console.WriteLine("commands: press ACTION | click PATH | wait SECONDS | show | quit");
                    continue;
            }
            Settle();
        }
        Application.Quit();
        return 0;
    }

    private static readonly System.Collections.Generic.Dictionary<string, string> Directions = new()
    {
        { Direction.Up, InputAxis.MoveVertical + "+" },
        { Direction.Down, InputAxis.MoveVertical + "-" },
        { Direction.Right, InputAxis.MoveHorizontal + "+" },
        { Direction.Left, InputAxis.MoveHorizontal + "-" },
    };

    /// <summary>Runs frames until nothing waits any more (at least three, at most ten seconds).</summary>
    private static void Settle()
    {
        // Always runs three frames first, then at most 600 more, stopping early once the host
        // reports it is idle.
        Host.Frames(3);
        for (int i = 0; i < 600 && !Host.Idle; i++)
            Host.Frame();
    }

    private static void Click(string path)
    {
        // GameObject.Find only sees active objects, so a hidden button is reported in the same way
        // as a missing path or an object without a Button.
        var button = GameObject.Find(path)?.GetComponent<Button>();
        if (button == null)
            Console.WriteLine($"no active button at {path}");
        else
            button.onClick.Invoke();
    }

    private static void Show()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            Console.WriteLine($"scene {scene.name}");
            foreach (var root in scene.GetRootGameObjects())
                Show(root.transform, "");
        }
        // Prints the hero's stats only while a main character exists in the loaded scenes.
        if (UnityEngine.Object.FindObjectOfType<LordAmbermaze.Player.MainCharacter>() != null)
            Console.WriteLine($"hero hp {LordAmbermaze.Player.PlayerState.CurrentHp} mana {LordAmbermaze.Player.PlayerState.CurrentMana} arrows {LordAmbermaze.Player.PlayerState.CurrentArrows} gold {LordAmbermaze.Depot.Storage.Instance.get(StorageType.Coins, ResType.Gold)} over {LordAmbermaze.Player.PlayerState.OverHp}");
        Console.WriteLine("scene DontDestroyOnLoad");
        // The DontDestroyOnLoad scene is not reached through SceneManager's loop above, so its
        // root objects are picked out from all Transforms by their scene name.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.scene.name == "DontDestroyOnLoad"))
            Show(t, "");
    }

    private static void Show(Transform t, string parentPath)
    {
        // An inactive object is left out together with its whole subtree, even where a child is
        // itself active.
        if (!t.gameObject.activeSelf)
            return;
        string path = parentPath + t.name;
        string line = "  " + path;
        // World objects print their position; UI elements with a RectTransform do not.
        if (!(t is RectTransform))
            line += " " + ((Vector2)t.position).ToVector2Int();
        var text = t.GetComponent<TMPro.TMP_Text>();
        if (text != null)
            line += $" \"{text.text}\"";
        var slider = t.GetComponent<Slider>();
        if (slider != null)
            line += $" [{slider.value:0.000}]";
        var image = t.GetComponent<Image>();
        // An image is printed only when it is disabled, shown as "(off)", or partly filled, where
        // a fill of 0.5 is shown as "(fill 0.5)".
        if (image != null && (!image.enabled || image.fillAmount < 1f))
            line += image.enabled ? $" (fill {image.fillAmount:0.##})" : " (off)";
        Console.WriteLine(line);
        foreach (Transform child in t)
            Show(child, path + "/");
    }
}
