/*
 * Each test builds Unity objects for one component, usually while they are inactive so that
 * private fields (filled by the Set helper) are in place before the component's own start-up code
 * runs. The object is then activated, and Host advances frames or seconds or presses inputs. The
 * assertions read only what can be seen from outside: animator parameters, CommonBlocker blocks,
 * Storage counters, active flags and positions. Event counts come from Listen. The small helpers
 * Art, Child and Shown are shared across the pop-up and UI tests, and a tuning-panel row prefab is
 * built by Row.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Cinemachine;
using LordAmbermaze;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.Statues;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;
using Condition = LordAmbermaze.Core.Condition;
using EventList = LordAmbermaze.Core.EventList;
using Object = UnityEngine.Object;
using Reward = LordAmbermaze.Core.Reward;

/// <summary>Part 004's components (pop-ups, final comics, camera gate, UI effects, tuning panels, CSV export, Colba, shader demos).</summary>
public class PartFourTests : EngineTest
{
    /// <summary>
    /// Builds a sprite over a blank texture of the given pixel size; the pop-up tests tell sprites
    /// apart by these sizes through the image's sizeDelta.
    /// </summary>
    private static Sprite Art(int width, int height) => Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), Vector2.one / 2f);

    /// <summary>
    /// Creates a child with a RectTransform, which UI components such as Image need, and keeps its
    /// local transform (SetParent with false) before returning the added component.
    /// </summary>
    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The pop-ups' Animator bool "show" serves as their visible state in every assertion.
    /// </summary>
    private static bool Shown(Component popup) => popup.GetComponent<Animator>().GetBool("show");

    [Fact]
    public void RomancePopUpShowsOnItsCounterAsItemOrPersonAndClosesOnUse()
    {
        // An input manager object is in place before the pop-up is enabled; the pop-up is later
        // closed through Host.Press("Use").
        new GameObject("Input").AddComponent<Rewired.InputManager>();
        var go = Inactive("Romance");
        go.AddComponent<Animator>();
        var popup = go.AddComponent<RomanceIntroduction>();
        popup.image = Child<Image>(go, "Image");
        popup.hearts = new GameObject("Hearts");
        popup.textMesh = Child<TextMeshProUGUI>(go, "Text");
        (popup.waitingForText, popup.unknownText) = ("{0} waits for {1}", "Someone waits for {1}");
        // The condition on the "give" counter picks the variant: while it is unmet the item sprite
        // is shown without hearts, and once it is met the person sprite is shown with hearts.
        var intro = new RomanceIntroductionEl
        {
            sprite = Art(32, 24), itemSprite = Art(8, 6), personName = "Blu", amount = 3, counterName = "merch_romancing_found",
            conditions = new[] { new Condition(StorageType.Memory, "merch_romancing_give", 1) },
        };
        // Set assigns private fields by name, one tuple per field.
        Set(popup, ("introductions", new[] { intro }));
        go.SetActive(true);
        // finished[0] counts the RomancingFinished events raised so far.
        var finished = Listen("RomancingFinished");

        // Not given yet: the item, four times its size, no hearts.
        Storage.Instance.Assign(StorageType.Memory, "merch_romancing_found", 1);
        Host.Frame();
        Assert.Equal((intro.itemSprite, new Vector2(32, 24), false, "Someone waits for 3"),
            (popup.image.sprite, popup.image.GetComponent<RectTransform>().sizeDelta, popup.hearts.activeSelf, popup.textMesh.text));
        // While the pop-up is up, both UI input and cutscene blocks are held.
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.InputUI) && CommonBlocker.IsBlocked(CommonBlocks.Cutscene));
        Host.Run(2f);
        Assert.True(Shown(popup));
        // A Use press at 2 s leaves it open, while the one at 3.5 s closes it, so Use is ignored
        // for a while after the pop-up appears.
        Host.Press("Use");
        Host.Frame();
        Assert.True(Shown(popup));
        Host.Run(1.5f);
        Host.Press("Use");
        Host.Frame();
        Assert.False(Shown(popup));
        // The finished event and the release of both blocks only come after the hide animation
        // time.
        Host.Run(2f);
        Assert.Equal(1, finished[0]);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.InputUI) || CommonBlocker.IsBlocked(CommonBlocks.Cutscene));

        // Given: the person, at its size, with hearts; it hides by itself after its wait.
        Storage.Instance.Assign(StorageType.Memory, "merch_romancing_give", 1);
        Storage.Instance.Assign(StorageType.Memory, "merch_romancing_found", 1);
        Host.Frame();
        Assert.Equal((intro.sprite, new Vector2(32, 24), true, "Blu waits for 3"),
            (popup.image.sprite, popup.image.GetComponent<RectTransform>().sizeDelta, popup.hearts.activeSelf, popup.textMesh.text));
        // With no Use press, this variant hides itself and finishes on its own within 14.6 s.
        Host.Run(14.6f);
        Assert.Equal(2, finished[0]);
        Assert.False(Shown(popup) || CommonBlocker.IsBlocked(CommonBlocks.InputUI));

        // A cutscene's reward that stops the watching: the counter moves, no pop-up.
        var reward = new GameObject("Reward").AddComponent<LordAmbermaze.Cutscenes.EventReward>();
        // With StopWatchingRomance set, claiming the reward moves the counter to 3 but no pop-up
        // is shown and no block is taken.
        Set(reward, ("StopWatchingRomance", true), ("_reward", new Reward(StorageType.Memory, "merch_romancing_found")));
        reward.Execute();
        Host.Run(2f);
        Assert.Equal(3f, Storage.Instance.Get("merch_romancing_found"));
        Assert.False(Shown(popup) || CommonBlocker.IsBlocked(CommonBlocks.InputUI));
    }

    [Fact]
    public void StatuePopUpShowsTheStatueWhoseLockCounterChanges()
    {
        var configs = Inactive("StatuesConfig");
        // Statue configs with ids 1 and 2 have sprite widths 10 and 20, so a 20×20 image proves
        // that statue 2 was chosen.
        Set(configs.AddComponent<StatuesConfig>(), ("StatuesConfigs", new[] { 1, 2 }.Select(id =>
        {
            var config = ScriptableObject.CreateInstance<StatueConfig>();
            (config.Id, config.Sprite) = (id, Art(10 * id, 20));
            return config;
        }).ToArray()));
        configs.SetActive(true);
        var go = Inactive("Statues");
        go.AddComponent<Animator>();
        var popup = go.AddComponent<StatueNotification>();
        popup.image = Child<Image>(go, "Image");
        go.SetActive(true);
        Host.Frame();

        // Claiming the lock counter of statue 2 is what triggers the notification.
        new Reward(StorageType.Locks, "Statue:lock:2").Claim();
        Host.Frame();
        Assert.Equal(new Vector2(20, 20), popup.image.GetComponent<RectTransform>().sizeDelta);
        // Camera-blend and cutscene blocks are held from the moment the notification starts.
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.CamBlend) && CommonBlocker.IsBlocked(CommonBlocks.CutScene));
        // The notification is shown after about 1.1 s, and by 14.6 s it has hidden itself and
        // released both blocks.
        Host.Run(1.1f);
        Assert.True(Shown(popup));
        Host.Run(13.5f);
        Assert.False(Shown(popup) || CommonBlocker.IsBlocked(CommonBlocks.CamBlend) || CommonBlocker.IsBlocked(CommonBlocks.CutScene));
    }

    [Fact]
    public void FinalComicsPicksItsVariantAndMusicFromTheRomanceCounters()
    {
        var music = Inactive("LevelMusicManager").AddComponent<LevelMusicManager>();
        music.gameObject.SetActive(true);
        var names = new[] { "merch", "warion", "sculptor", "witch", "miner", "icy", "fisher" };
        (int, string) Play(int romanced)
        {
            foreach (var name in names.Take(romanced))
                Storage.Instance.Assign(StorageType.Memory, name + "_romancing_give", 3 - Storage.Instance.get(name + "_romancing_give"));
            var go = Inactive("FinalComics");
            var animator = go.AddComponent<Animator>();
            // The animator starts disabled, so that the switcher can be seen enabling it.
            animator.enabled = false;
            var switcher = go.AddComponent<FinalComicsVariantSwitcher>();
            (switcher.all, switcher.part, switcher.no_one) = (AudioClip.Create("all", 44100, 1, 44100, false), AudioClip.Create("part", 44100, 1, 44100, false), AudioClip.Create("no_one", 44100, 1, 44100, false));
            go.SetActive(true);
            Host.Run(1f);
            Assert.True(animator.enabled);
            // Destroyed so that the next call's FinalComics is the only one in the scene.
            Object.Destroy(go);
            // Exactly one music source is expected to be playing, and its clip name identifies the
            // chosen track.
            return (animator.GetInteger("variant"), music.GetComponents<AudioSource>().Single(s => s.isPlaying).clip.name);
        }
        Assert.Equal((2, "no_one"), Play(0));
        Assert.Equal((1, "part"), Play(6));
        Assert.Equal((0, "all"), Play(7));
    }

    [Fact]
    public void CameraGateCutsOnTeleportsAndHoldsCamBlendUntilTheBlendEnds()
    {
        // The camera's x position equals its priority, so the brain's x shows which view is live:
        // 10 for room 1 and 20 for room 2.
        CinemachineVirtualCamera View(string name, int priority)
        {
            var view = new GameObject(name).AddComponent<CinemachineVirtualCamera>();
            (view.m_Priority, view.transform.position) = (priority, new Vector3(priority, 0, -10));
            return view;
        }
        // The camera the start's "Gameplay" holds over the rooms.
        GameScenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Gameplay");
        Settle();
        var gate = Object.FindObjectOfType<LordAmbermaze.Camera.CameraManager>();
        var (go, brain) = (gate.gameObject, gate.GetComponent<CinemachineBrain>());
        var room1 = View("Room1", 10);
        Host.Frame();

        // A teleport cuts: the new room's camera is live at once.
        EventManager.TriggerEvent(EventList.TeleportStart);
        var room2 = View("Room2", 20);
        Host.Frame();
        Assert.False(brain.IsBlending);
        Assert.Equal(20f, go.transform.position.x);
        EventManager.TriggerEvent(EventList.TeleportFinish);
        // Once the teleport finishes, the default blend is the eased style again.
        Assert.Equal(CinemachineBlendDefinition.Style.EaseInOut, brain.m_DefaultBlend.m_Style);

        // Back to room 1 with the eased blend: CamBlend holds until it ends, then the callback runs.
        var finished = Listen("BlenFinished");
        var called = 0;
        // Disabling room 2 makes room 1 live again, and with the default blend restored this
        // starts an eased blend.
        room2.gameObject.SetActive(false);
        gate.OnCameraBlendFinish(() => called++);
        Host.Frame();
        Assert.True(brain.IsBlending && CommonBlocker.IsBlocked(CommonBlocks.CamBlend));
        // The blend takes longer than 1.5 s and ends by 2.1 s. Until it ends, the camera-blend
        // block is held and neither the event nor the callback has fired.
        Host.Run(1.5f);
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.CamBlend));
        Assert.Equal((0, 0), (finished[0], called));
        Host.Run(0.6f);
        Assert.False(brain.IsBlending || CommonBlocker.IsBlocked(CommonBlocks.CamBlend));
        // At the end, the event and the callback each fire once and the camera rests at room 1's x
        // of 10.
        Assert.Equal((1, 1, 10f), (finished[0], called, go.transform.position.x));
        Assert.NotNull(room1);
    }

    [Fact]
    public void SkillScreenHintButtonShowsWithAHighSkillAndItsArrowAndHighlightLoopWhilePaused()
    {
        var screen = Inactive("Skills");
        // The button starts hidden; the watcher shows it once a high skill is owned.
        var button = Child<RectTransform>(screen, "HighSkillsButton").gameObject;
        button.SetActive(false);
        var arrow = Child<SkillArrow>(button, "Arrow");
        var arrowRect = arrow.GetComponent<RectTransform>();
        // The arrow's rest position is y 40, and its looping tween is measured against it.
        arrowRect.anchoredPosition = new Vector2(0, 40);
        Set(arrow, ("arrowRectTransform", arrowRect));
        var highlight = new GameObject("Highlight", typeof(RectTransform));
        highlight.transform.SetParent(button.transform, false);
        highlight.SetActive(false);
        var glow = highlight.AddComponent<Image>();
        highlight.AddComponent<ImageOpacityLooper>();
        var watch = screen.AddComponent<WatchHighSkills>();
        (watch.button, watch.highlight) = (button, highlight);
        screen.SetActive(true);
        Host.Frame();
        Assert.False(button.activeSelf);

        // A high skill bought: the button comes with its highlight; both tweens run in a paused game.
        Storage.Instance.Assign(StorageType.Equipment, "13", 1);
        EventManager.TriggerEvent(CommonEventList.SkillBuy);
        Assert.True(button.activeSelf && highlight.activeSelf);
        // With time scale 0 the tweens still advance, so they cannot be driven by scaled time.
        Time.timeScale = 0f;
        Host.Run(1f);
        // After 1 s the arrow is at 48 and the glow alpha at 0.2; after 2 s they are back at 40
        // and 1, one full loop.
        Assert.Equal(48f, arrowRect.anchoredPosition.y, 2);
        Assert.Equal(0.2f, glow.color.a, 2);
        Host.Run(1f);
        Assert.Equal((40f, 1f), (arrowRect.anchoredPosition.y, glow.color.a));

        // Switching slots dismisses the highlight; a later purchase does not bring it back.
        EventManager.TriggerEvent("SwitchSlots");
        EventManager.TriggerEvent(CommonEventList.SkillBuy);
        Assert.True(button.activeSelf && !highlight.activeSelf);
        Host.Run(0.5f);
        // Hiding the button mid-loop puts the arrow back at its rest y of 40.
        button.SetActive(false);
        Assert.Equal(40f, arrowRect.anchoredPosition.y);
    }

    [Fact]
    public void EffectsRunOnTheirEvents()
    {
        var phenix = Inactive("Phenix");
        var phenixAnim = phenix.AddComponent<Animator>();
        phenix.AddComponent<PhenixEffectUi>();
        phenix.SetActive(true);
        // Each PuzzleParticles plays only on its own event: the fail one on a wrong answer and the
        // other on a right one.
        ParticleSystem Particles(bool fail)
        {
            var go = Inactive(fail ? "Wrong" : "Right");
            var particles = go.AddComponent<ParticleSystem>();
            go.AddComponent<PuzzleParticles>().fail = fail;
            go.SetActive(true);
            return particles;
        }
        var right = Particles(false);
        var wrong = Particles(true);
        var post = Inactive("PostProcessing");
        // The volume that the manager creates is expected on this same layer, 8.
        post.layer = 8;
        post.AddComponent<PostProcessingManager>();
        post.SetActive(true);
        Host.Frame();

        EventManager.TriggerEvent(EventList.PhenixEffect);
        Assert.True(phenixAnim.IsTriggerSet("show"));
        EventManager.TriggerEvent(EventList.PuzzleSolveWrong);
        Assert.True(wrong.isPlaying && !right.isPlaying);
        EventManager.TriggerEvent(EventList.PuzzleSolveRight);
        Assert.True(right.isPlaying);

        // BlackAndWhite creates a volume with priority 100, weight 0 and saturation -100, fades it
        // to full weight by 1.5 s, and removes it by 2.1 s.
        EventManager.TriggerEvent(EventList.BlackAndWhite);
        var volume = Object.FindObjectOfType<PostProcessVolume>();
        var grading = volume.profile.GetSetting<ColorGrading>();
        Assert.Equal((8, 100f, 0f, -100f, true), (volume.gameObject.layer, volume.priority, volume.weight, grading.saturation.value, grading.enabled.value));
        Host.Run(0.5f);
        Assert.InRange(volume.weight, 0.1f, 0.9f);
        Host.Run(1f);
        Assert.Equal(1f, volume.weight);
        Host.Run(0.6f);
        // Unity's == null is true for destroyed objects, which shows that both the volume and its
        // profile setting are gone.
        Assert.True(volume == null && grading == null);
    }

    [Fact]
    public void TwoBlackAndWhiteEventsHalfASecondApartLeaveNoVolumeOnceBothHaveRunOut()
    {
        // Each BlackAndWhite event makes its own volume, and both are removed 3.5 s after the
        // first one.
        Inactive("PostProcessing").AddComponent<PostProcessingManager>().gameObject.SetActive(true);
        Host.Frame();

        EventManager.TriggerEvent(EventList.BlackAndWhite);
        Host.Run(0.5f);
        EventManager.TriggerEvent(EventList.BlackAndWhite);
        Assert.Equal(2, Object.FindObjectsOfType<PostProcessVolume>().Length);
        Host.Run(3f);
        Assert.Empty(Object.FindObjectsOfType<PostProcessVolume>());
    }

    /// <summary>
    /// A one-second mono clip; only its name matters, since the rows and the players are identified
    /// by it.
    /// </summary>
    private static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    /// <summary>A tuning panel's row prefab: the component, its input field and its two labels.</summary>
    private static GameObject Row<T>(string name) where T : Component
    {
        var row = Host.CreatePrefab(name);
        // Fills the row component's private input field and its two labels with the children the
        // assertions later look up by name.
        Set(row.AddComponent<T>(), ("inputField", Child<TMP_InputField>(row, "Input")), ("textMesh", Child<TextMeshProUGUI>(row, "Name")), ("volumeTextMesh", Child<TextMeshProUGUI>(row, "Volume")));
        return row;
    }

    [Fact]
    public void TuningPanelsListTheirClipsAndSoundsAndPreviewARowAtItsTypedVolume()
    {
        Inactive("LevelMusicManager").AddComponent<LevelMusicManager>().gameObject.SetActive(true);
        var volumes = Inactive("MusicVolume");
        // The music panel makes one row per element here, in this order, each showing the
        // element's volume as text.
        volumes.AddComponent<MusicVolume>().elements = new[] { new VolumeElement { Clip = Clip("cave"), Volume = 0.5f }, new VolumeElement { Clip = Clip("boss"), Volume = 0.8f } };
        volumes.SetActive(true);
        var source = Host.CreatePrefab("Source");
        source.AddComponent<AudioSource>();
        var sounds = Inactive("SoundManager").AddComponent<SoundManager>();
        (sounds.audioSourcePrefab, sounds.poolSize) = (source, 1);
        sounds.sounds = new[] { new SoundEl { SoundType = SoundType.box_hit, Clip = Clip("hit"), Volume = 0.4f } };
        sounds.gameObject.SetActive(true);
        var musicPanel = Inactive("MusicPanel");
        Set(musicPanel.AddComponent<MusicVolumeElements>(), ("musicVolumeElPrefab", Row<MusicVolumeEl>("MusicRow")));
        var soundPanel = Inactive("SoundPanel");
        Set(soundPanel.AddComponent<SoundVolumeElements>(), ("soundVolumeElPrefab", Row<SoundVolumeEl>("SoundRow")));
        musicPanel.SetActive(true);
        soundPanel.SetActive(true);
        Host.Frame();

        var musicRows = musicPanel.GetComponentsInChildren<MusicVolumeEl>();
        Assert.Equal(new[] { ("cave", "0.5"), ("boss", "0.8") }, musicRows.Select(r => (r.transform.Find("Name").GetComponent<TextMeshProUGUI>().text, r.transform.Find("Input").GetComponent<TMP_InputField>().text)));
        var boss = musicRows[1];
        // Text that does not parse as a number leaves the volume at its previous 0.8.
        boss.transform.Find("Input").GetComponent<TMP_InputField>().text = "0.2x";
        boss.OnVolumeChange();
        Assert.Equal(0.8f, boss.Volume);
        boss.transform.Find("Input").GetComponent<TMP_InputField>().text = "0.25";
        boss.OnVolumeChange();
        // A valid number updates both the row's volume and its volume label.
        Assert.Equal("0.25", boss.transform.Find("Volume").GetComponent<TextMeshProUGUI>().text);
        // Activate previews the row's clip through LevelMusicManager at the typed volume; after
        // 0.2 s it is the one source playing.
        boss.Activate();
        Host.Run(0.2f);
        var playing = LevelMusicManager.Instance.GetComponents<AudioSource>().Single(s => s.isPlaying);
        Assert.Equal(("boss", 0.25f), (playing.clip.name, playing.volume));

        // The sound row's name is the SoundType name, and its input shows the configured volume.
        var soundRow = Assert.Single(soundPanel.GetComponentsInChildren<SoundVolumeEl>());
        Assert.Equal(("box_hit", "0.4"), (soundRow.transform.Find("Name").GetComponent<TextMeshProUGUI>().text, soundRow.transform.Find("Input").GetComponent<TMP_InputField>().text));
        soundRow.transform.Find("Input").GetComponent<TMP_InputField>().text = "0.9";
        soundRow.OnVolumeChange();
        // The sound preview starts at once on the pooled source, at the typed 0.9.
        soundRow.Activate();
        var played = Assert.Single(sounds.GetComponentsInChildren<AudioSource>());
        Assert.Equal((true, 0.9f), (played.isPlaying, played.volume));
    }

    [Fact]
    public void DialogueExportWritesTheChoicesOfADialogAssetWithTheHerosNameOnceEach()
    {
        var go = Inactive("ReadDialogue");
        // The output file name is built from the test's data directory name; it is read from under
        // Application.dataPath and deleted in finally.
        Set(go.AddComponent<ReadDialogue>(), ("dialogTexts", new[] { Resources.Load<TextAsset>("jsons/dialogs/merchant") }), ("pathName", "DialogueData-" + Path.GetFileName(DataDir)));
        var file = Path.Combine(Application.dataPath, "DialogueData-" + Path.GetFileName(DataDir) + ".csv");
        try
        {
            go.SetActive(true);
            Host.Frame();
            // The rows are separated by '^': a header, then one row per choice keyed by the asset
            // name and node number with the hero's name as the comment, then an empty closing row.
            Assert.Equal(new[]
            {
                "Key^Key Comments^Russian(ru)",
                "merchant/1^Zin - Male^Привет.",
                "merchant/1^Zin - Male^Что продаёшь?",
                "merchant/2^Zin - Male^Пока.",
                "^^",
            }, File.ReadAllLines(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void ColbaShowsTheChosenMonsterAndItsBottom()
    {
        var go = Inactive("Colba");
        var colba = go.AddComponent<Colba>();
        // Monsters of types 0, 1, 1 and 2 with type 1 chosen, so both type-1 objects are shown and
        // the others are hidden. With enableBottom false, the bottom is hidden too.
        var monsters = new[] { 0, 1, 1, 2 }.Select(type => new ColbaMonster { monsterType = (ColbaMonsterType)type, monster = new GameObject("Monster" + type) }).ToArray();
        (colba.colbaMonsters, colba.monsterType, colba.bottom, colba.enableBottom) = (monsters, (ColbaMonsterType)1, new GameObject("Bottom"), false);
        go.SetActive(true);
        Host.Frame();
        Assert.Equal(new[] { false, true, true, false }, monsters.Select(m => m.monster.activeSelf));
        Assert.False(colba.bottom.activeSelf);
    }

    [Fact]
    public void ShaderDemoScrollsItsItemsOneAtATimeFacesThemForwardAndLaysThemOut()
    {
        // The demo changes the main camera's field of view from 30 to 60.
        new GameObject("Camera").AddComponent<UnityEngine.Camera>().fieldOfView = 30f;
        var go = Inactive("Expositor");
        var scroll = go.AddComponent<AllIn1SpriteShader.Demo2AutoScroll>();
        (scroll.totalTime, scroll.sceneDescription) = (9f, new GameObject("Description"));
        var items = Enumerable.Range(0, 2).Select(i =>
        {
            var item = new GameObject("Item" + i);
            item.transform.SetParent(go.transform, false);
            // The items start offset and turned so that the demo's reset to the origin facing
            // forward can be seen.
            item.transform.localPosition = new Vector3(5, 5, 5);
            item.transform.rotation = Quaternion.Euler(0, 90, 0);
            item.AddComponent<AllIn1SpriteShader.DemoItem>();
            return item;
        }).ToArray();
        go.SetActive(true);
        Host.Frame();
        Assert.Equal((60f, false), (UnityEngine.Camera.main.fieldOfView, scroll.sceneDescription.activeSelf));
        Assert.Equal((true, false, Vector3.zero), (items[0].activeSelf, items[1].activeSelf, items[0].transform.localPosition));
        Assert.Equal(Vector3.forward, items[0].transform.forward);
        // Only one item is active at a time; the demo switches after about 3 s and switches back
        // after 3 more.
        Host.Run(3.1f);
        Assert.Equal((false, true), (items[0].activeSelf, items[1].activeSelf));
        Host.Run(3f);
        Assert.Equal((true, false), (items[0].activeSelf, items[1].activeSelf));

        var expositor = go.AddComponent<AllIn1SpriteShader.DemoRepositionExpositor>();
        // RepositionExpositor is private and is called through reflection; it lays the items along
        // x, 10 apart, starting at the origin.
        typeof(AllIn1SpriteShader.DemoRepositionExpositor).GetMethod("RepositionExpositor", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(expositor, null);
        Assert.Equal(new[] { Vector3.zero, new Vector3(10, 0, 0) }, items.Select(i => i.transform.localPosition));
    }
}
