// The scenes the game loads, built in code from the game's own components (engine scenes are not shipped).
// Inspector values are set here as a scene would hold them; art and sounds are blank.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.UI;
using WELSANIA.Core;
using WELSANIA.Menu;
using static GameScenes;

public static class Scenes
{
    public const string First = "Trailer";

    /// <summary>
    /// Registers the two menu scenes here; GameScenes.Register adds the remaining scenes.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("Trailer", Trailer);
        Host.RegisterScene("Main menu", MainMenu);
        GameScenes.Register();
    }

    /// <summary>The first scene: the trailer waits for Use or Jump and opens the main menu. The achievements start here with
    /// the config of Resources/Achievments.json (it stays for the game; the controller goes with the trailer).</summary>
    private static void Trailer()
    {
        Systems();
        new GameObject("Trailer").AddComponent<LordAmbermaze.Trailer>();
        // The config asset is loaded from Resources by the name "Achievments", spelled as it
        // stands.
        new GameObject("AchievmentsConf").AddComponent<AchievmentsConf>().asset = Resources.Load<TextAsset>("Achievments");
        new GameObject("Achievments").AddComponent<AchievmentsController>();
    }

    /// <summary>
    /// This one mixer is shared by every group Group creates and by the settings menu's pause
    /// snapshots.
    /// </summary>
    private static readonly AudioMixer Mixer = new AudioMixer { name = "Master" };

    /// <summary>The main menu: its settings menu, its buttons with their intro, sound and music.</summary>
    private static void MainMenu()
    {
        Systems();
        // The same clip object is handed to both the music component and the volume entry.
        var menuMusic = Clip("main_menu_music", 60f);
        var music = new GameObject("MenuMusic").AddComponent<LevelMusicConstant>();
        music.scene_music = menuMusic;
        var volumes = new GameObject("MusicVolume").AddComponent<MusicVolume>();
        volumes.elements = new[] { new VolumeElement { Clip = menuMusic, Volume = 0.4f } };

        var canvas = Ui("Canvas", null);
        canvas.gameObject.AddComponent<Canvas>();
        var manager = SettingsMenu(canvas, true);

        // Ui creates "Menu" here, and the later Ui("Menu", canvas) calls find that object again
        // instead of making a second one, so all the buttons share one parent.
        var open = Label(Ui("Menu/SettingsButton", canvas), "Settings").gameObject.AddComponent<Button>();
        open.onClick.AddListener(manager.Activate);
        var init = Ui("Menu", canvas).gameObject.AddComponent<LordAmbermaze.ScenesManagement.StartInitScene>();
        var newGame = Label(Ui("Menu/NewGameButton", canvas), "NewGame").gameObject.AddComponent<Button>();
        // UnityEvent listeners run in the order they were added, so New Game resets the storage
        // before init.Execute runs. Continue only runs Execute.
        newGame.onClick.AddListener(() => LordAmbermaze.Depot.Storage.Instance.StartNew());
        newGame.onClick.AddListener(init.Execute);
        var proceed = Label(Ui("Menu/ContinueButton", canvas), "Continue").gameObject.AddComponent<Button>();
        proceed.onClick.AddListener(init.Execute);
        Ui("Version", canvas).gameObject.AddComponent<TextMeshProUGUI>().gameObject.AddComponent<LordAmbermaze.Core.Version>();
        // The intro slides the characters, the flag and the menu's buttons in.
        var shower = init.gameObject.AddComponent<LordAmbermaze.MainMenuShower>();
        Set(shower, "characters", Ui("Characters", canvas));
        Set(shower, "flagTransform", Ui("Flag", canvas));
        // The intro takes the buttons in this order: New Game, Continue, Settings.
        Set(shower, "menuItems", new[] { newGame, proceed, open }.Select(button => (RectTransform)button.transform).ToArray());
    }

    /// <summary>The settings menu (pages, sliders, localized labels) on the canvas. Outside the main menu it is the pause
    /// menu: Exit opens it, and its Exit item asks through the confirmer to go back to the main menu.</summary>
    internal static SettingsMenuManager2 SettingsMenu(Transform canvas, bool mainMenu)
    {
        var menuGo = Ui("SettingsMenu", canvas);
        var manager = menuGo.gameObject.AddComponent<SettingsMenuManager2>();
        var mix = menuGo.gameObject.AddComponent<MixLevels>();
        var scroll = menuGo.gameObject.AddComponent<ScrollIntoView>();
        var settings = Ui("Settings", menuGo);
        // The settings root, the changed notice and the confirmer all start inactive; they stay
        // hidden until the manager shows them.
        settings.gameObject.SetActive(false);
        var changed = Label(Ui("Changed", settings), "Changed");
        changed.gameObject.SetActive(false);
        var confirmer = Ui("Confirmer", settings);
        confirmer.gameObject.SetActive(false);
        var settingsTab = Ui("Tabs/SettingsTab", settings);
        var controlsTab = Ui("Tabs/ControlsTab", settings);

        // Page leaves each page inactive, so none of them shows before the manager selects one.
        var mainPage = Page(settings, "Main", SettingsPages.settings);
        var audioPage = Page(settings, "Audio", SettingsPages.audio);
        var controlsPage = Page(settings, "Controls", SettingsPages.controls);
        // Each item's id equals its index in the array, from 0 to 3.
        mainPage.items = new[]
        {
            Item(mainPage, 0, "Audio", () => manager.select_page((int)SettingsPages.audio)),
            Item(mainPage, 1, "Controls", () => manager.select_page((int)SettingsPages.controls)),
            Item(mainPage, 2, "Language", SoundScene.Languages()),
            Item(mainPage, 3, "Exit", mainMenu ? manager.exit : manager.OpenBackMenuCofirmer),
        };
        // The music and sound items get no activate action; their sliders are added just below
        // instead.
        var musicItem = Item(audioPage, 0, "Music", null);
        var soundItem = Item(audioPage, 1, "Sounds", null);
        audioPage.items = new[] { musicItem, soundItem, Item(audioPage, 2, "Apply", manager.ApplySettings) };
        var musicSlider = Slider(musicItem, manager);
        var soundSlider = Slider(soundItem, manager);
        var hints = Item(controlsPage, 0, "Hints", null);
        controlsPage.items = new[] { hints };
        var controls = hints.gameObject.AddComponent<ControlsImage>();
        controls.hints = new[]
        {
            new ControlHint { device = InputDevice.keyboard, gameObject = Label(Ui("Keyboard", hints.transform), "KeyboardHints").gameObject },
            new ControlHint { device = InputDevice.xbox, gameObject = Label(Ui("Xbox", hints.transform), "GamepadHints").gameObject },
        };
        // The scroll rect scrolls the controls page itself as its content.
        var scrollRect = controlsPage.gameObject.AddComponent<ScrollRect>();
        scrollRect.content = (RectTransform)controlsPage.transform;

        // The manager starts out with the main page's items.
        manager.items = mainPage.items;
        Set(manager, "settingsObj", settings.gameObject);
        Set(manager, "pages", new[] { mainPage, audioPage, controlsPage });
        Set(manager, "_mainMenu", mainMenu);
        Set(manager, "_changedObj", changed.gameObject);
        Set(manager, "_settingsTab", settingsTab.gameObject);
        Set(manager, "_controlsTab", controlsTab.gameObject);
        Set(manager, "backToMenuConfirmer", confirmer.gameObject);
        // The paused and unpaused snapshots are looked up by name on the shared mixer.
        Set(manager, "paused", Mixer.FindSnapshot("Paused"));
        Set(manager, "unpaused", Mixer.FindSnapshot("Unpaused"));
        // Applying the settings makes the mixer levels save at once through force_save.
        var onApply = new UnityEngine.Events.UnityEvent();
        onApply.AddListener(mix.force_save);
        Set(manager, "onApplySettings", onApply);
        Set(mix, "mixer", Mixer);
        Set(mix, "musicSlider", musicSlider);
        Set(mix, "soundSlider", soundSlider);
        Set(scroll, "scrollRect", scrollRect);
        var toMainMenu = new UnityEngine.Events.UnityEvent();
        // Confirming the way back to the menu ends the game run through ScenesManager.FinishGame.
        toMainMenu.AddListener(LordAmbermaze.ScenesManagement.ScenesManager.FinishGame);
        Set(manager, "onGoToMainMenu", toMainMenu);
        return manager;
    }

    /// <summary>What the game keeps across scenes: input, sounds, music player, localization preload.</summary>
    private static void Systems()
    {
        // "Systems" is kept across loads, so only the first scene to call this builds it, and each
        // later scene returns here. GameObject.Find sees only active objects.
        if (GameObject.Find("Systems") != null)
            return;
        var systems = new GameObject("Systems");
        UnityEngine.Object.DontDestroyOnLoad(systems);
        systems.AddComponent<Rewired.InputManager>();
        systems.AddComponent<LocalizationHelper>();
        // The sound manager is a separate root object, not a child of the kept "Systems" object.
        var sounds = new GameObject("SoundManager").AddComponent<SoundManager>();
        var sourcePrefab = Host.CreatePrefab("AudioSource");
        sourcePrefab.AddComponent<AudioSource>();
        sounds.audioSourcePrefab = sourcePrefab;
        // Each Group call makes a new group, so the level music manager's "Music" group is a
        // different object from the sound manager's, with the same name and mixer.
        sounds.soundsGroup = Group("Sounds");
        sounds.soundsUiGroup = Group("SoundsUI");
        sounds.musicGroup = Group("Music");
        // A blank clip for every sound the game plays.
        sounds.sounds = ((SoundType[])Enum.GetValues(typeof(SoundType))).Where(type => type != SoundType.none)
            .Select(type => new SoundEl { SoundType = type, Clip = Clip(type.ToString(), 0.1f) }).ToArray();
        new GameObject("LevelMusicManager").AddComponent<LevelMusicManager>().musicGroup = Group("Music");
    }

    private static SettingsPage Page(Transform parent, string name, SettingsPages type)
    {
        var page = Ui(name, parent).gameObject.AddComponent<SettingsPage>();
        page.page = type;
        page.rect = page.gameObject.AddComponent<VerticalLayoutGroup>();
        page.event_ = new UnityEngine.Events.UnityEvent();
        page.gameObject.SetActive(false);
        return page;
    }

    /// <summary>
    /// Builds an item with a hidden selection marker and a label keyed by key in the UI table. A
    /// null onActivate leaves the activate event with no listener.
    /// </summary>
    private static SettingsMenuItem Item(SettingsPage page, int id, string key, Action onActivate)
    {
        var t = Ui(key, page.transform);
        var item = t.gameObject.AddComponent<SettingsMenuItem>();
        var selection = Ui("Selection", t);
        selection.gameObject.SetActive(false);
        Label(Ui("Label", t), key);
        var activate = new UnityEngine.Events.UnityEvent();
        if (onActivate != null)
            activate.AddListener(() => onActivate());
        Set(item, "id", id);
        Set(item, "selection", selection.gameObject);
        Set(item, "onActivate", activate);
        return item;
    }

    private static Slider Slider(SettingsMenuItem item, SettingsMenuManager2 manager)
    {
        // The slider sits on the item itself, and any change of its value calls manager.OnChange.
        var slider = item.gameObject.AddComponent<Slider>();
        var handler = item.gameObject.AddComponent<SettingsSliderMusic>();
        handler.leftArrow = Arrow(item.transform, "LeftArrow");
        handler.rightArrow = Arrow(item.transform, "RightArrow");
        slider.onValueChanged.AddListener(_ => manager.OnChange());
        return slider;
    }

    private static MenuArrow Arrow(Transform parent, string name)
    {
        var t = Ui(name, parent);
        var arrow = t.gameObject.AddComponent<MenuArrow>();
        Set(arrow, "image", t.gameObject.AddComponent<Image>());
        return arrow;
    }

    /// <summary>A text whose string comes from the UI table through the game's FontManager.</summary>
    private static Transform Label(Transform t, string key)
    {
        t.gameObject.AddComponent<TextMeshProUGUI>();
        t.gameObject.AddComponent<LordAmbermaze.FontManager>().localizedString = new LocalizedString("UI", key);
        return t;
    }

    /// <summary>
    /// Walks a slash-separated path one name at a time, reusing a child that already exists and
    /// creating a RectTransform object where none does. "Tabs/SettingsTab" followed by
    /// "Tabs/ControlsTab" therefore shares one Tabs object. With a null parent, the first name
    /// always becomes a new root object.
    /// </summary>
    private static Transform Ui(string path, Transform parent)
    {
        foreach (var name in path.Split('/'))
        {
            var existing = parent?.Find(name);
            if (existing != null)
            {
                parent = existing;
                continue;
            }
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            parent = go.transform;
        }
        return parent;
    }

    /// <summary>
    /// Makes a silent mono clip at 44100 Hz with seconds × 44100 samples, so 60 s gives 2,646,000
    /// samples. The clip is not streamed.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// Makes a new named group tied to the shared mixer on each call.
    /// </summary>
    private static AudioMixerGroup Group(string name) => new AudioMixerGroup { name = name, audioMixer = Mixer };
}
