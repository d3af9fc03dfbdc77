using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LordAmbermaze;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Consumables;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Level;
using LordAmbermaze.Music;
using LordAmbermaze.Player;
using LordAmbermaze.ScenesManagement;
using LordAmbermaze.UI.Admin;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Issue 11: sounds and music in play, localized labels and the language switch, achievements, stats and the
/// remaining root helpers.</summary>
public class SoundTextAchievementsTests : EngineTest
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private readonly AudioMixerGroup _sfx = new AudioMixerGroup { name = "Sounds" };
    private readonly AudioMixerGroup _ui = new AudioMixerGroup { name = "SoundsUI" };
    private readonly AudioMixerGroup _music = new AudioMixerGroup { name = "Music" };

    private static AudioClip Clip(string name) => AudioClip.Create(name, 30 * 44100, 1, 44100, false);

    private static T Set<T>(T target, string field, object value)
    {
        var type = target.GetType();
        while (type.GetField(field, Fields | BindingFlags.DeclaredOnly) == null)
            type = type.BaseType ?? throw new MissingFieldException(target.GetType().Name, field);
        type.GetField(field, Fields | BindingFlags.DeclaredOnly).SetValue(target, value);
        return target;
    }

    private static object Get(object target, string field) => target.GetType().GetField(field, Fields).GetValue(target);

    private static void Input() => Object.DontDestroyOnLoad(new GameObject("Input", typeof(Rewired.InputManager)));

    private static void Press(params string[] actions)
    {
        foreach (var action in actions)
        {
            Host.Press(action);
            Host.Run(1f);
            Settle();
        }
    }

    private static void Click(string path)
    {
        GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
        Settle();
    }

    /// <summary>The game's sound manager as the start's systems hold it, one long clip per sound type.</summary>
    private SoundManager Sounds(params SoundType[] types)
    {
        var prefab = Host.CreatePrefab("Source");
        prefab.AddComponent<AudioSource>();
        var go = Inactive("SoundManager");
        var manager = go.AddComponent<SoundManager>();
        (manager.audioSourcePrefab, manager.soundsGroup, manager.soundsUiGroup, manager.musicGroup) = (prefab, _sfx, _ui, _music);
        manager.sounds = types.Select(type => new SoundEl { SoundType = type, Clip = Clip(type.ToString()) }).ToArray();
        go.SetActive(true);
        return manager;
    }

    /// <summary>The sound types that have played and still sound.</summary>
    private static HashSet<SoundType> Sounding(SoundManager manager) => (HashSet<SoundType>)Get(manager, "activeSounds");

    private static AudioSource[] Sources(Component owner) => owner.GetComponentsInChildren<AudioSource>(true);

    /// <summary>The start's level: its managers, then room 1 with the hero at (2, 2), the monster at (4, 3), the box at (2, 4)
    /// and the floor button at (1, 4).</summary>
    private static void StartLevel()
    {
        Input();
        GameScenes.Register();
        SceneManager.LoadScene("Init");
        Host.Run(1f);
        Settle();
    }

    [Fact]
    public void PlaySoundsTheHitAPickupTheFloorButtonAndTheTimeStopsLoopInTheirGroups()
    {
        var sounds = Sounds(SoundType.objectHit, SoundType.stone_destroy, SoundType.HealFirstKit, SoundType.ButtonSpringPressure, SoundType.TimeStop);
        StartLevel();
        var room = GameObject.Find("Room").transform;
        Set(GameObject.Find("Room/Box").GetComponent<LordAmbermaze.Sounds.Sounds>(), "_sounds", new[]
        {
            new LordAmbermaze.Sounds.SoundEl { eventType = LordAmbermaze.Sounds.EventType.Hit, soundType = SoundType.objectHit },
            new LordAmbermaze.Sounds.SoundEl { eventType = LordAmbermaze.Sounds.EventType.Death, soundType = SoundType.stone_destroy },
        });
        // A dropped first aid kit lies at (1, 3); the hero's collider takes heals as the hero's prefab does.
        GameObject.Find("Room/Hero/BattleCollider").AddComponent<HealAdapter>();
        new GameObject("Drops").AddComponent<DropsPositioner>().transform.SetParent(room, false);
        var drop = new GameObject("Drop", typeof(ConsumableAppear));
        drop.transform.SetParent(room, false);
        drop.transform.localPosition = new Vector2Int(1, 3).ToPosition();
        var kit = new GameObject("FirstAidKit", typeof(BoxCollider2D), typeof(FirstAidKit));
        kit.GetComponent<BoxCollider2D>().isTrigger = true;
        kit.transform.SetParent(drop.transform, false);

        Press("SwitchSlots", "Skill4");
        var loop = Sources(sounds).Single(s => s.isPlaying);
        Assert.Equal(("TimeStop", true, 1f), (loop.clip.name, loop.loop, loop.volume));
        Assert.Same(_music, loop.outputAudioMixerGroup);

        Press("MoveVertical+");
        Assert.False(loop.isPlaying);
        Press("MoveVertical+");
        Assert.Null(GameObject.Find("Room/Box"));
        // The box has one hit point: the blow that breaks it sounds its death, not a hit.
        Assert.Equal(new[] { SoundType.stone_destroy }, Sounding(sounds));
        Assert.All(Sources(sounds).Where(s => s.isPlaying), s => Assert.Same(_sfx, s.outputAudioMixerGroup));

        // A hurt hero takes the kit.
        LordAmbermaze.Player.PlayerState.CurrentHp = 2;
        Press("MoveHorizontal-");
        Assert.True(kit == null);
        Assert.Equal(3f, LordAmbermaze.Player.PlayerState.CurrentHp);
        Assert.Contains(SoundType.HealFirstKit, Sounding(sounds));
        Press("MoveVertical+");
        Assert.True(GameObject.Find("Room/FloorButton/Pressed") != null);
        Assert.Contains(SoundType.ButtonSpringPressure, Sounding(sounds));
    }

    /// <summary>The music the music player plays now: one source, its clip and volume.</summary>
    private static (string clip, float volume) Music()
    {
        var source = Sources(LevelMusicManager.Instance).Single(s => s.isPlaying);
        return (source.clip.name, (float)Math.Round(source.volume, 3));
    }

    /// <summary>A room of the level with the hero at (2, 2) and the music request the rooms hold.</summary>
    private static void MusicRoom(int id)
    {
        var root = new GameObject("Room" + id, typeof(SceneMover), typeof(Blocker), typeof(LordAmbermaze.Battle.BattleGround),
            typeof(LordAmbermaze.Battle.BattleManager), typeof(LordAmbermaze.AI.AIManager), typeof(SceneTransition), typeof(LevelMusicNew));
        var hero = new GameObject("Hero", typeof(SpriteRenderer), typeof(Animator), typeof(LordAmbermaze.Animations.AnimationManager),
            typeof(MainCharacter), typeof(PlayerBehaviour)) { tag = Tags.Player };
        hero.transform.SetParent(root.transform, false);
        hero.transform.localPosition = new Vector2Int(2, 2).ToPosition();
        var collider = new GameObject("BattleCollider", typeof(BattleCollider)) { tag = Tags.Player };
        collider.transform.SetParent(hero.transform, false);
        collider.AddComponent<BoxCollider2D>().isTrigger = true;
    }

    [Fact]
    public void TheLevelsMusicStartsWithTheLevelTurnsToTheCaveMusicInACaveRoomAndGivesWayToASceneTrackOnClearMusic()
    {
        // The start: New game leaves the menu's music for the level's, at its volume in the table.
        Scenes.Register();
        SceneManager.LoadScene("Main menu");
        Settle();
        Assert.Equal(("main_menu_music", 0.4f), Music());
        Click("Canvas/Menu/NewGameButton");
        Assert.Equal(("level_0_music", 0.5f), Music());

        // A level of room 1 and cave room 100 beside it, whose rooms ask the level music controller for the common music.
        var cave = Clip("cave_music");
        var room = new Func<int, int, LordAmbermaze.Level.RoomData>((id, x) => new LordAmbermaze.Level.RoomData { SceneId = id, Pos = new Vector2Int(x, 0), RoomsLinks = new RoomLink[0] });
        var level = ScriptableObject.CreateInstance<LevelConfig>();
        level.Data = new[] { room(1, 0), room(100, 1) };
        var biom = ScriptableObject.CreateInstance<BiomConfig>();
        biom.Levels = new[] { level };
        var bioms = ScriptableObject.CreateInstance<GameBiomsConfig>();
        bioms.Bioms = new[] { biom };
        Host.RegisterScene("Init", () =>
        {
            var scenes = new GameObject("ScenesManager").AddComponent<ScenesManager>();
            Set(Set(new GameObject("LevelManager").AddComponent<LevelManager>(), "_gameBiomsConfig", bioms), "_scenesManager", scenes);
            new GameObject("Starter", typeof(LevelStarter), typeof(GameplayLoader));
            SoundScene.LevelMusic();
            var controller = Inactive("LevelMusicController").AddComponent<LevelMusicController>();
            controller.locationConf = new[] { new LevelMusicData { SceneMusic = Object.FindObjectOfType<LevelMusicStarter>().defaultMusic } };
            controller.caveMusic = cave;
            controller.gameObject.SetActive(true);
        });
        Host.RegisterScene("Room1", () => MusicRoom(1));
        Host.RegisterScene("Room100", () => MusicRoom(100));
        ScenesManager.StartInit();
        Settle();
        Assert.Equal(("level_0_music", 0.5f), Music());
        LevelManager.Instance.GateTransition(Vector2Int.right);
        Settle();
        Assert.Equal(100, LevelManager.Instance.CurRoom);
        // Not in the volume table: 0.3.
        Assert.Equal(("cave_music", 0.3f), Music());

        // Back in room 1 a scene's own track starts before the switch back is due: ClearMusic drops the switch.
        LevelManager.Instance.GateTransition(Vector2Int.left);
        Host.Frame();
        new GameObject("BossMusic").AddComponent<LevelMusicConstant>().scene_music = Clip("boss_music");
        Settle();
        Host.Run(1f);
        Assert.Equal(1, LevelManager.Instance.CurRoom);
        Assert.Equal(("boss_music", 0.3f), Music());
    }

    private static void Menu(params string[] actions)
    {
        foreach (var action in actions)
        {
            Host.Press(action);
            Host.Frames(3);
        }
    }

    [Fact]
    public void TheSettingsMenusLanguageItemSwitchesTheLabelsWithTheirParametersTheirFontsAndTheLocalizedPictures()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main menu");
        Settle();
        var fonts = LocalizationFonts.Instance;
        var newGame = GameObject.Find("Canvas/Menu/NewGameButton").GetComponent<TMP_Text>();
        Assert.Equal(("New game", fonts.GetFont("en")), (newGame.text, newGame.font));
        Assert.NotSame(fonts.GetFont("en"), fonts.GetFont("ru"));

        // A label with a parameter that keeps the font its scene gave it, and a picture per language.
        var sceneFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
        var present = Inactive("Present").AddComponent<TextMeshProUGUI>();
        present.font = sceneFont;
        var label = present.gameObject.AddComponent<FontManager>();
        (label.localizedString, label.Params, label.dontChangeFont) = (new UnityEngine.Localization.LocalizedString("UI", "RomancingNeedGivePresent"), new[] { "Zin" }, true);
        var picture = Inactive("Picture").AddComponent<Image>();
        var (rus, eng) = (Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
        var localizator = picture.gameObject.AddComponent<SpriteLocalizator>();
        (localizator.rus, localizator.eng) = (rus, eng);
        present.gameObject.SetActive(true);
        picture.gameObject.SetActive(true);
        Host.Frames(2);
        Assert.Equal(("Give <color=#aaab13>Zin</color> a present", sceneFont, eng), (present.text, present.font, picture.sprite));

        Click("Canvas/Menu/SettingsButton");
        Menu("MoveVertical-", "MoveVertical-", "Use");
        Assert.Equal("ru", PlayerPrefs.GetString("lang"));
        Assert.Equal(("Новая игра", fonts.GetFont("ru")), (newGame.text, newGame.font));
        Assert.Equal("Язык", GameObject.Find("Canvas/SettingsMenu/Settings/Main/Language/Label").GetComponent<TMP_Text>().text);
        Assert.Equal(("Подарите <color=#aaab13>Zin</color> подарок", sceneFont, rus), (present.text, present.font, picture.sprite));
        Assert.Equal(present.text, KeyMultiLocalization.tr("RomancingNeedGivePresent", new[] { "Zin" }, "UI"));

        Menu("Use");
        Assert.Equal(("New game", fonts.GetFont("en"), eng), (newGame.text, newGame.font, picture.sprite));
    }
}
