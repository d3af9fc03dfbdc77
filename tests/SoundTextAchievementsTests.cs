/*
 * Exercises the game's sound, music, localization, achievement and stats components, plus small
 * visual and tool helpers, inside a hosted engine. Each test builds only the objects it needs,
 * drives them through input presses, button clicks and frame runs, and then reads public results
 * or private fields. The helpers near the top build a sound manager with one long clip per sound
 * type, read private fields by reflection, keep an input manager alive across scene loads, and
 * load the level's start scene. Press and Click both end by settling, so assertions see the state
 * once pending work has run. Tests that hook Unity's log unhook it in a finally block, so a failed
 * assertion cannot leave the handler attached.
 */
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

/// <summary>Sounds and music in play, localized labels and the language switch, achievements, stats and the
/// remaining root helpers.</summary>
public class SoundTextAchievementsTests : EngineTest
{
    /// <summary>
    /// Reflection flags for Get: instance fields whether public or not, so private state such as a
    /// manager's active sound set can be read.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Each sound manager built here is given these three groups. Assertions compare a playing
    /// source's output group to them with Assert.Same, so they must stay the same instances for the
    /// whole test.
    /// </summary>
    private readonly AudioMixerGroup _sfx = new AudioMixerGroup { name = "Sounds" };
    private readonly AudioMixerGroup _ui = new AudioMixerGroup { name = "SoundsUI" };
    private readonly AudioMixerGroup _music = new AudioMixerGroup { name = "Music" };

    /// <summary>
    /// Thirty seconds of mono audio at 44100 Hz (30 * 44100 samples, one channel), long enough that
    /// a sound started during a test is still playing when asserted. The name becomes clip.name,
    /// which assertions use to tell clips apart.
    /// </summary>
    private static AudioClip Clip(string name) => AudioClip.Create(name, 30 * 44100, 1, 44100, false);

    /// <summary>
    /// GetField searches the runtime type, and with these flags it does not return a private field
    /// declared on a base class.
    /// </summary>
    private static object Get(object target, string field) => target.GetType().GetField(field, Fields).GetValue(target);

    /// <summary>
    /// The object is created with Rewired's InputManager and marked DontDestroyOnLoad, so it
    /// outlives the scene load that StartLevel starts.
    /// </summary>
    private static void Input() => Object.DontDestroyOnLoad(new GameObject("Input", typeof(Rewired.InputManager)));

    /// <summary>
    /// Hides the base Press. After each action it runs one second of game time and settles, so the
    /// next action starts only after the previous turn has played out.
    /// </summary>
    private new static void Press(params string[] actions)
    {
        foreach (var action in actions)
        {
            Host.Press(action);
            Host.Run(1f);
            Settle();
        }
    }

    /// <summary>
    /// Finds the object by hierarchy path and invokes the button's onClick directly, with no
    /// pointer events. A missing object or Button throws.
    /// </summary>
    private static void Click(string path)
    {
        GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
        Settle();
    }

    /// <summary>The game's sound manager as the start's systems hold it, one long clip per sound type.</summary>
    private SoundManager Sounds(params SoundType[] types)
    {
        // The prefab holds only an AudioSource. The sources that later play are found among the
        // manager's children by Sources.
        var prefab = Host.CreatePrefab("Source");
        prefab.AddComponent<AudioSource>();
        // Built inactive so every field is assigned before the component's startup code runs on
        // SetActive(true).
        var go = Inactive("SoundManager");
        var manager = go.AddComponent<SoundManager>();
        (manager.audioSourcePrefab, manager.soundsGroup, manager.soundsUiGroup, manager.musicGroup) = (prefab, _sfx, _ui, _music);
        // One entry per requested type, with a clip named after the type. For example,
        // SoundType.TimeStop yields a clip named "TimeStop", which the loop assertion checks.
        manager.sounds = types.Select(type => new SoundEl { SoundType = type, Clip = Clip(type.ToString()) }).ToArray();
        go.SetActive(true);
        return manager;
    }

    /// <summary>The sound types that have played and still sound.</summary>
    private static HashSet<SoundType> Sounding(SoundManager manager) => (HashSet<SoundType>)Get(manager, "activeSounds");

    /// <summary>
    /// Passing true includes sources on inactive children.
    /// </summary>
    private static AudioSource[] Sources(Component owner) => owner.GetComponentsInChildren<AudioSource>(true);

    /// <summary>The start's level: its managers, then room 1 with the hero at (2, 2), the monster at (4, 3), the box at (2, 4)
    /// and the floor button at (1, 4).</summary>
    private static void StartLevel()
    {
        // Input must exist before the Init scene loads. One second of run time, then Settle, lets
        // the level's managers and room 1 come up.
        Input();
        GameScenes.Register();
        SceneManager.LoadScene("Init");
        Host.Run(1f);
        Settle();
    }

    /// <summary>
    /// Plays through room 1: the time-stop loop starts and stops, the box breaks, the hero picks up
    /// a first aid kit and steps onto the floor button, and each step's sound is checked along with
    /// its mixer group.
    /// </summary>
    [Fact]
    public void PlaySoundsTheHitAPickupTheFloorButtonAndTheTimeStopsLoopInTheirGroups()
    {
        var sounds = Sounds(SoundType.objectHit, SoundType.stone_destroy, SoundType.HealFirstKit, SoundType.ButtonSpringPressure, SoundType.TimeStop);
        StartLevel();
        var room = GameObject.Find("Room").transform;
        // Replaces the box's private sound table, so a Hit event plays objectHit and a Death event
        // plays stone_destroy.
        Set(GameObject.Find("Room/Box").GetComponent<LordAmbermaze.Sounds.Sounds>(), "_sounds", new[]
        {
            new LordAmbermaze.Sounds.SoundEl { eventType = LordAmbermaze.Sounds.EventType.Hit, soundType = SoundType.objectHit },
            new LordAmbermaze.Sounds.SoundEl { eventType = LordAmbermaze.Sounds.EventType.Death, soundType = SoundType.stone_destroy },
        });
        // A dropped first aid kit lies at (1, 3), in the apple's place.
        GameObject.Find("Room/Apple").SetActive(false);
        // A DropsPositioner is placed in the room next to the drop that holds the kit.
        new GameObject("Drops").AddComponent<DropsPositioner>().transform.SetParent(room, false);
        var drop = new GameObject("Drop", typeof(ConsumableAppear));
        drop.transform.SetParent(room, false);
        drop.transform.localPosition = new Vector2Int(1, 3).ToPosition();
        var kit = new GameObject("FirstAidKit", typeof(BoxCollider2D), typeof(FirstAidKit));
        // A trigger collider, so the hero can step onto the kit's cell and take it.
        kit.GetComponent<BoxCollider2D>().isTrigger = true;
        kit.transform.SetParent(drop.transform, false);

        // The time-stop skill is reached by switching slots and using Skill4. Its sound is the
        // only one playing: a looping TimeStop clip at volume 1 on the music group.
        Press("SwitchSlots", "Skill4");
        var loop = Sources(sounds).Single(s => s.isPlaying);
        Assert.Equal(("TimeStop", true, 1f), (loop.clip.name, loop.loop, loop.volume));
        Assert.Same(_music, loop.outputAudioMixerGroup);

        // The hero's first step up, to (2, 3), ends the loop.
        Press("MoveVertical+");
        Assert.False(loop.isPlaying);
        // The second step up strikes the box at (2, 4).
        Press("MoveVertical+");
        Assert.Null(GameObject.Find("Room/Box"));
        // The box has one hit point: the blow that breaks it sounds its death, not a hit.
        Assert.Equal(new[] { SoundType.stone_destroy }, Sounding(sounds));
        Assert.All(Sources(sounds).Where(s => s.isPlaying), s => Assert.Same(_sfx, s.outputAudioMixerGroup));

        // A hurt hero takes the kit.
        LordAmbermaze.Player.PlayerState.CurrentHp = 2;
        Press("MoveHorizontal-");
        // Unity's overloaded == is true for a destroyed object, while the C# reference itself
        // stays non-null. Assert.Null would therefore not see the pickup.
        Assert.True(kit == null);
        Assert.Equal(3f, LordAmbermaze.Player.PlayerState.CurrentHp);
        Assert.Contains(SoundType.HealFirstKit, Sounding(sounds));
        // The step up from (1, 3) lands on the floor button at (1, 4), which shows its Pressed
        // child and sounds the spring.
        Press("MoveVertical+");
        Assert.True(GameObject.Find("Room/FloorButton/Pressed") != null);
        Assert.Contains(SoundType.ButtonSpringPressure, Sounding(sounds));
    }

    /// <summary>The music the music player plays now: one source, its clip and volume.</summary>
    private static (string clip, float volume) Music()
    {
        // Single throws unless exactly one of the music manager's sources is playing. The volume
        // is rounded to three decimals so that, for example, 0.40000001 compares equal to 0.4.
        var source = Sources(LevelMusicManager.Instance).Single(s => s.isPlaying);
        return (source.clip.name, (float)Math.Round(source.volume, 3));
    }

    /// <summary>A room of the level with the hero at (2, 2) and the music request the rooms hold.</summary>
    private static void MusicRoom(int id)
    {
        // The room root carries the movement, battle, AI and transition components and
        // LevelMusicNew, the part that asks the music controller for music.
        var root = new GameObject("Room" + id, typeof(SceneMover), typeof(Blocker), typeof(LordAmbermaze.Battle.BattleGround),
            typeof(LordAmbermaze.Battle.BattleManager), typeof(LordAmbermaze.AI.AIManager), typeof(SceneTransition), typeof(LevelMusicNew));
        // The hero is tagged Player at (2, 2). Its BattleCollider child is also tagged Player and
        // has a trigger BoxCollider2D.
        var hero = new GameObject("Hero", typeof(SpriteRenderer), typeof(Animator), typeof(LordAmbermaze.Animations.AnimationManager),
            typeof(MainCharacter), typeof(PlayerBehaviour)) { tag = Tags.Player };
        hero.transform.SetParent(root.transform, false);
        hero.transform.localPosition = new Vector2Int(2, 2).ToPosition();
        var collider = new GameObject("BattleCollider", typeof(BattleCollider)) { tag = Tags.Player };
        collider.transform.SetParent(hero.transform, false);
        collider.AddComponent<BoxCollider2D>().isTrigger = true;
    }

    /// <summary>
    /// Follows the music from the main menu into a level, through a gate into a cave room, and
    /// back, where a scene's own track replaces the pending switch.
    /// </summary>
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
            // Set returns the component, so the calls chain. The LevelManager's private biom
            // config and scenes manager are both written before it starts.
            Set(Set(new GameObject("LevelManager").AddComponent<LevelManager>(), "_gameBiomsConfig", bioms), "_scenesManager", scenes);
            new GameObject("Starter", typeof(LevelStarter), typeof(GameplayLoader));
            SoundScene.LevelMusic();
        });
        Host.RegisterScene("Room1", () => MusicRoom(1));
        Host.RegisterScene("Room100", () => MusicRoom(100));
        // StartInit loads the Init scene registered just above, which also starts the level music
        // through SoundScene.LevelMusic.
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
        // Only one frame passes, so the scene track arrives while the transition back to room 1 is
        // still in progress.
        Host.Frame();
        new GameObject("BossMusic").AddComponent<LevelMusicConstant>().scene_music = Clip("boss_music");
        Settle();
        // An extra second gives any pending music switch time to fire. Boss music still playing
        // afterwards shows it was dropped.
        Host.Run(1f);
        Assert.Equal(1, LevelManager.Instance.CurRoom);
        Assert.Equal(("boss_music", 0.3f), Music());
    }

    /// <summary>
    /// Unlike Press, it advances exactly three frames per action and does not settle.
    /// </summary>
    private static void Menu(params string[] actions)
    {
        foreach (var action in actions)
        {
            Host.Press(action);
            Host.Frames(3);
        }
    }

    /// <summary>
    /// Opens the main menu in English, then switches to Russian and back through the settings menu.
    /// It checks a plain label, a label with a parameter that keeps its scene font, and a sprite
    /// that has one image per language.
    /// </summary>
    [Fact]
    public void TheSettingsMenusLanguageItemSwitchesTheLabelsWithTheirParametersTheirFontsAndTheLocalizedPictures()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main menu");
        Settle();
        var fonts = LocalizationFonts.Instance;
        var newGame = GameObject.Find("Canvas/Menu/NewGameButton").GetComponent<TMP_Text>();
        Assert.Equal(("New game", fonts.GetFont("en")), (newGame.text, newGame.font));
        // The two fonts must differ, otherwise the font assertions after the switch would prove
        // nothing.
        Assert.NotSame(fonts.GetFont("en"), fonts.GetFont("ru"));

        // A label with a parameter that keeps the font its scene gave it, and a picture per language.
        var sceneFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
        var present = Inactive("Present").AddComponent<TextMeshProUGUI>();
        present.font = sceneFont;
        var label = present.gameObject.AddComponent<FontManager>();
        (label.localizedString, label.Params, label.dontChangeFont) = (new UnityEngine.Localization.LocalizedString("UI", "RomancingNeedGivePresent"), new[] { "Zin" }, true);
        var picture = Inactive("Picture").AddComponent<Image>();
        // Two distinct 1×1 sprites. Only their identity matters, telling the Russian picture from
        // the English one.
        var (rus, eng) = (Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
        var localizator = picture.gameObject.AddComponent<SpriteLocalizator>();
        (localizator.rus, localizator.eng) = (rus, eng);
        // Both objects are activated only after their fields are set. Two frames then let the
        // localized text and sprite apply.
        present.gameObject.SetActive(true);
        picture.gameObject.SetActive(true);
        Host.Frames(2);
        Assert.Equal(("Give <color=#aaab13>Zin</color> a present", sceneFont, eng), (present.text, present.font, picture.sprite));

        Click("Canvas/Menu/SettingsButton");
        // Two steps down from the settings menu's first item reach Language, and Use switches it.
        // The choice is stored under the PlayerPrefs key "lang".
        Menu("MoveVertical-", "MoveVertical-", "Use");
        Assert.Equal("ru", PlayerPrefs.GetString("lang"));
        Assert.Equal(("Новая игра", fonts.GetFont("ru")), (newGame.text, newGame.font));
        Assert.Equal("Язык", GameObject.Find("Canvas/SettingsMenu/Settings/Main/Language/Label").GetComponent<TMP_Text>().text);
        Assert.Equal(("Подарите <color=#aaab13>Zin</color> подарок", sceneFont, rus), (present.text, present.font, picture.sprite));
        // The static tr call with the same key, parameters and table must give the same text as
        // the label component.
        Assert.Equal(present.text, KeyMultiLocalization.tr("RomancingNeedGivePresent", new[] { "Zin" }, "UI"));

        // Use on the same item switches back to English. The label's font and the picture follow.
        Menu("Use");
        Assert.Equal(("New game", fonts.GetFont("en"), eng), (newGame.text, newGame.font, picture.sprite));
    }

    /// <summary>
    /// Checks that the hero's moves raise a step counter in local storage, and that the achievement
    /// controller completes FIRST_STEPS through its flags. Unlocking on a platform only logs a
    /// failure, because no user is signed in.
    /// </summary>
    [Fact]
    public void TheHerosStepsNoticeAndCompleteAnAchievementThroughItsFlagsWhileNoPlatformIsSignedIn()
    {
        var logs = new List<string>();
        // Subscribed before the level starts, so messages from startup are captured too. The
        // finally block removes the handler.
        Application.logMessageReceived += Log;
        void Log(string text, string trace, LogType type) => logs.Add(text);
        try
        {
            StartLevel();
            var conf = Inactive("AchievmentsConf").AddComponent<AchievmentsConf>();
            // The achievement definitions come from the Achievments text asset in Resources. They
            // are assigned while the object is inactive, so they are in place when it starts.
            conf.asset = Resources.Load<TextAsset>("Achievments");
            conf.gameObject.SetActive(true);
            new GameObject("Achievments").AddComponent<AchievmentsController>();
            Host.Frame();
            // Reads a value from LocalOnly storage as a float.
            float Flag(string key) => LordAmbermaze.Depot.Storage.Instance.get(StorageType.LocalOnly, key);

            Press("MoveVertical-");
            // After one step the counter is 1 and an intermediate flag is set, but the completion
            // flag is still 0.
            Assert.Equal((1f, 1f, 0f), (Flag("P::PlayerMove"), Flag("achivement_FIRST_STEPS_not_1"), Flag("achivementFIRST_STEPS")));
            Press("MoveHorizontal+");
            // The second step completes the achievement. The platform unlock fails once and logs
            // it, and no platform SDK reports starting.
            Assert.Equal((2f, 1f), (Flag("P::PlayerMove"), Flag("achivementFIRST_STEPS")));
            Assert.Equal(new[] { "Achievement FIRST_STEPS could not be unlocked: user not signed in." }, logs.Where(l => l.StartsWith("Achievement")));
            Assert.DoesNotContain(logs, l => l.StartsWith("GOG SDK initialized"));

            // Done: further steps, and a controller started again over the same flags, unlock nothing more.
            Object.Destroy(Object.FindObjectOfType<AchievmentsController>().gameObject);
            Host.Frame();
            new GameObject("Achievments").AddComponent<AchievmentsController>();
            Press("MoveVertical+");
            Assert.Equal(3f, Flag("P::PlayerMove"));
            // Still exactly one achievement log: the completion flag already set keeps the new
            // controller from unlocking again.
            Assert.Single(logs, l => l.StartsWith("Achievement"));
        }
        finally
        {
            Application.logMessageReceived -= Log;
        }
    }

    /// <summary>
    /// A new GameObject already has a Transform, which cannot be added twice. GetComponent returns
    /// it, so Child&lt;Transform&gt; works. For other types the component is added. A null parent
    /// leaves the object at the scene root.
    /// </summary>
    private static T Child<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Runs the stats counters, a leaderboard row, the light-mask shadows, the cell highlight
    /// arrows, the blinking sword, the detach and shift helpers, the particles camera, and the two
    /// developer tools, one after another.
    /// </summary>
    [Fact]
    public void StatsLeaderRowsTheVisualHelpersAndTheToolsThatRunOnStartDoTheirPart()
    {
        // increment with no amount adds one, as "levels" reads 1. With an amount it adds that
        // amount, as "gems" reads 5.
        StatsController.Instance.increment("levels");
        StatsController.Instance.increment("gems", 5);
        StatsController.Instance.increment("coins");
        Assert.Equal((1, 5, 0), (StatsController.Instance.get("levels"), StatsController.Instance.get("gems"), StatsController.Instance.get("coins")));

        var row = Inactive("Row").AddComponent<LeaderLine>();
        var (rank, name, time) = (Child<TextMeshProUGUI>("Rank", row.transform), Child<TextMeshProUGUI>("Name", row.transform), Child<TextMeshProUGUI>("Time", row.transform));
        // Four chained Sets fill the row's private text fields and the colour used for the current
        // user.
        Set(Set(Set(Set(row, "rank", rank), "name", name), "time", time), "userColor", Color.red);
        row.gameObject.SetActive(true);
        // 83500 ms is shown as 01:23.500 (1 min, 23.5 s), and rank 3 as "#3". The true flag marks
        // the current user, so the time text takes userColor.
        row.SetLine(3, "Zin", 83500, true);
        Assert.Equal(("#3", "Zin", "01:23.500", Color.red), (rank.text, name.text, time.text, time.color));

        // A light source gets a light mask that follows it until it goes out.
        var shadows = Inactive("Shadows");
        // The manager creates one mask per light from this prefab, as a child of the Shadows
        // object.
        Set(shadows.AddComponent<ShadowManager>(), "lightMaskPrefab", Host.CreatePrefab("LightMask").transform);
        shadows.SetActive(true);
        var torch = Child<LightSource>("Torch");
        // A frame lets the new light source register before it moves. Two more frames let the mask
        // catch up to (3, 2).
        Host.Frame();
        torch.transform.position = new Vector3(3, 2);
        Host.Frames(2);
        var mask = shadows.transform.GetChild(0);
        Assert.Equal((new Vector3(3, 2), true), (mask.position, mask.gameObject.activeSelf));
        // Switching the torch off removes its mask after one frame, leaving the Shadows object
        // with no children.
        torch.gameObject.SetActive(false);
        Host.Frame();
        Assert.Equal(0, shadows.transform.childCount);

        var highlight = Inactive("Highlight").AddComponent<CellHighlightMoving>();
        // The arrow objects take the names of the highlight's fields, so each one is written into
        // the field of the same name by the loop below.
        var arrows = new[] { "arrow_up_left", "arrow_up_right", "arrow_down_left", "arrow_down_right" }.Select(n => Child<Transform>(n, highlight.transform)).ToArray();
        for (int i = 0; i < 4; i++)
            Set(highlight, arrows[i].name, arrows[i]);
        highlight.gameObject.SetActive(true);
        // The up-left arrow swings along its diagonal between half a delta in and a full delta out.
        var path = Enumerable.Range(0, 12).Select(_ => { Host.Frame(); return (Vector2)arrows[0].localPosition; }).ToArray();
        // y equals -x to three decimals at every sample, so the arrow stays on its diagonal.
        Assert.All(path, p => Assert.Equal(-p.x, p.y, 3));
        Assert.Equal((-0.1f, 0.05f), ((float)Math.Round(path.Min(p => p.x), 3), (float)Math.Round(path.Max(p => p.x), 3)));

        // The sword blinks twice a cycle of 1.8 s while shown.
        var sword = Inactive("Sword");
        var sprite = sword.AddComponent<SpriteRenderer>();
        sword.AddComponent<SwordAnimation>();
        sword.SetActive(true);
        // The runs are cumulative: 0.6, 1.0, 2.1 and 2.4 s. Alpha is rounded to one decimal at
        // each point and expected to read 0, 1, 1, 0. The run of 2.1 s falls 0.3 s into the second
        // 1.8 s cycle.
        var alphas = new[] { 0.6f, 0.4f, 1.1f, 0.3f }.Select(t => { Host.Run(t); return (float)Math.Round(sprite.color.a, 1); }).ToArray();
        Assert.Equal(new[] { 0f, 1f, 1f, 0f }, alphas);
        Host.Run(0.4f);
        // Hidden in the middle of a cycle, the sword's alpha is read as 1 after a further 0.4 s.
        sword.SetActive(false);
        Host.Run(0.4f);
        Assert.Equal(1f, sprite.color.a, 1);

        var parent = new GameObject("Parent");
        parent.transform.position = new Vector3(2, 1);
        var loose = Child<DeatachFromParent>("Loose", parent.transform);
        var jitter = Child<RandSmallShift>("Jitter", parent.transform);
        // z is set to 5. After one frame, x stays 2, z reads 0, and y lies no more than 0.001
        // above 1.
        jitter.transform.position = new Vector3(2, 1, 5);
        Host.Frame();
        // The loose object leaves its parent but keeps its world position (2, 1).
        Assert.Equal((null, new Vector3(2, 1)), (loose.transform.parent, loose.transform.position));
        Assert.Equal((2f, 0f), (jitter.transform.position.x, jitter.transform.position.z));
        Assert.InRange(jitter.transform.position.y - 1f, 0f, 0.001f);

        var particles = Inactive("ParticlesCamera");
        var camera = particles.AddComponent<UnityEngine.Camera>();
        var image = Child<RawImage>("Image");
        // On activation the camera renders into a 256×256 texture, and the same texture is set on
        // the RawImage.
        Set(particles.AddComponent<RenderParticlesEffect>(), "targetImage", image);
        particles.SetActive(true);
        Assert.Same(camera.targetTexture, image.texture);
        Assert.Equal((256, 256), (camera.targetTexture.width, camera.targetTexture.height));

        // The developer tools: the CSV merger writes the keys with their translations, the smart-string check logs.
        var logs = new List<string>();
        Application.logMessageReceived += Log;
        void Log(string text, string trace, LogType type) => logs.Add(text);
        try
        {
            var merger = Inactive("CsvMerger").AddComponent<CsvMerger>();
            // The keys file quotes an id that contains a comma. The second row has no translation,
            // so the merged line ends with two empty columns.
            merger.keysFile = new TextAsset("file,speaker,id\nintro,Zin,\"hi, there\"\nouttro,Blu,bye");
            merger.translationsFile = new TextAsset("id,en,ru\n\"hi, there\",Hello,Привет");
            // The destination has no extension. The file read back is merged.csv in the same
            // directory.
            merger.destinationFile = Path.Combine(Directory.CreateDirectory(DataDir).FullName, "merged");
            merger.gameObject.SetActive(true);
            var skill = ScriptableObject.CreateInstance<LordAmbermaze.Player.Skills.SkillConfig>();
            (skill.Description, skill.DescriptionParams) = ("Deals <s>{0}</s> damage", new[] { "2" });
            skill.Upgrades = new[] { new LordAmbermaze.Player.Skills.SkillUpgradeConfig { DescriptionParams = new[] { "3" } } };
            var smart = Inactive("SmartStrings");
            Set(smart.AddComponent<TestSmartStrings>(), "skillConfig", skill);
            smart.SetActive(true);
            Host.Frame();
        }
        finally
        {
            Application.logMessageReceived -= Log;
        }
        Assert.Equal(new[] { "file,speaker,id,en,ru", "intro,Zin,\"hi, there\",Hello,Привет", "outtro,Blu,bye,," },
            File.ReadAllLines(Path.Combine(DataDir, "merged.csv")));
        // Log lines starting with that prefix are left out. What remains is the smart-string
        // check's output, in order.
        Assert.Equal(new[] { "single - There is 1 item. Mary", "doubled - There are 2 items. Harry",
            "Deals <color=#aaab13>2</color> damage", "Deals <color=#aaab13>3</color> damage" }, logs.Where(l => !l.StartsWith("Файл")));
    }

    /// <summary>
    /// A level missing from the music table plays the default clip at its own volume. An unknown
    /// stored language falls back to English. A format with a parameter index that has no value
    /// keeps the translated text.
    /// </summary>
    [Fact]
    public void AnUnlistedLevelPlaysTheDefaultMusicAnUnknownLanguageSelectsEnglishAndAFailedFormatKeepsTheText()
    {
        new GameObject("LevelMusicManager").AddComponent<LevelMusicManager>();
        var (forest, theme) = (Clip("forest"), Clip("theme"));
        var go = Inactive("LevelMusic");
        // Only biom 1, level 2 has an entry, so TryStartMusic(1, 2) plays forest at 0.6. Level 3
        // has no entry and falls back to theme at 0.2, as set in MusicVolume.
        var starter = Set(go.AddComponent<LevelMusicStarter>(), "data", new[] { new LevelMusicData { BiomId = 1, LevelId = 2, SceneMusic = forest } });
        starter.defaultMusic = theme;
        go.AddComponent<MusicVolume>().elements = new[] { new VolumeElement { Clip = forest, Volume = 0.6f }, new VolumeElement { Clip = theme, Volume = 0.2f } };
        go.SetActive(true);
        starter.TryStartMusic(1, 2);
        Host.Run(1f);
        Assert.Equal(("forest", 0.6f), Music());
        starter.TryStartMusic(1, 3);
        Host.Run(1f);
        Assert.Equal(("theme", 0.2f), Music());

        new GameObject("Localization").AddComponent<LocalizationHelper>();
        // "xx" matches no locale, and InitializeLanguage selects "en".
        PlayerPrefs.SetString("lang", "xx");
        LanguageInitializer.InitializeLanguage();
        Assert.Equal("en", UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.Code);
        // A parameter the text has no place for: the text as translated, tags expanded.
        Assert.Equal("<color=#aaab13>{1}</color> left", KeyMultiLocalization.tr("<s>{1}</s> left", new[] { "3" }, "UI"));
    }
}
