/*
 * Builds SoundManager and LevelMusicManager on inactive GameObjects, sets their fields, then
 * activates them and checks the AudioSource state after frames or simulated time. The SoundManager
 * tests cover routing by mixer group, dropping fast repeats, growing the pool, and loop fades
 * while time is paused. The music tests cover fading in and crossfading clips set by
 * LevelMusicConstant, changing only the volume for the same clip, fading out on a null clip, and
 * doing nothing while ShowOtherScene is blocked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using WELSANIA.Core;
using Xunit;

public class SoundTests : EngineTest
{
    /// <summary>
    /// Makes a mono clip at 44100 Hz with 44100 × seconds samples, so a 30 s clip has 1,323,000
    /// samples. Long clips keep the music sources playing through runs of about a second.
    /// </summary>
    private static AudioClip Clip(string name, float seconds = 1f) =>
        AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    /// <summary>
    /// Assert.Same compares these groups by reference, so each test's own objects show which group
    /// a source was routed to.
    /// </summary>
    private readonly AudioMixerGroup _sounds = new AudioMixerGroup { name = "Sounds" };
    private readonly AudioMixerGroup _ui = new AudioMixerGroup { name = "SoundsUI" };
    private readonly AudioMixerGroup _music = new AudioMixerGroup { name = "Music" };

    private SoundManager Sounds(params SoundEl[] sounds)
    {
        var prefab = Host.CreatePrefab("SourcePrefab");
        prefab.AddComponent<AudioSource>();
        // The object stays inactive until every field is set, so the component's activation
        // callbacks see a complete setup. A pool size of 1 makes the first growth visible.
        var go = Inactive("SoundManager");
        var manager = go.AddComponent<SoundManager>();
        manager.audioSourcePrefab = prefab;
        manager.poolSize = 1;
        manager.sounds = sounds;
        manager.soundsGroup = _sounds;
        manager.soundsUiGroup = _ui;
        manager.musicGroup = _music;
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Passing true also counts sources whose objects are inactive, so the count is the whole pool.
    /// </summary>
    private static AudioSource[] Pool(SoundManager manager) => manager.GetComponentsInChildren<AudioSource>(true);

    private LevelMusicManager Music()
    {
        var go = Inactive("LevelMusicManager");
        var manager = go.AddComponent<LevelMusicManager>();
        manager.musicGroup = _music;
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Single throws unless exactly one source holds the clip, so each call also checks that.
    /// </summary>
    private static AudioSource Playing(LevelMusicManager music, AudioClip clip) =>
        music.GetComponents<AudioSource>().Single(s => s.clip == clip);

    [Fact]
    public void PlaySoundRoutesByGroupDropsRepeatsWithinATenthOfASecondAndGrowsThePool()
    {
        var manager = Sounds(
            new SoundEl { SoundType = SoundType.sword_hit, Clip = Clip("hit"), Volume = 0.5f },
            new SoundEl { SoundType = SoundType.button_click, Clip = Clip("click") });
        Assert.Single(Pool(manager));

        SoundManager.PlaySound(SoundType.sword_hit);
        var first = Pool(manager)[0];
        Assert.True(first.isPlaying);
        Assert.Same(_sounds, first.outputAudioMixerGroup);
        Assert.Equal(0.5f, first.volume);
        // The range allows the pitch to vary between plays instead of staying at exactly 1.
        Assert.InRange(first.pitch, 0.95f, 1.05f);

        // Same type at the same unscaled time: dropped, so no new source is needed.
        SoundManager.PlaySound(SoundType.sword_hit);
        Assert.Single(Pool(manager));

        // Every source is busy: the pool grows, and a UI sound goes to the UI group.
        SoundManager.PlaySound(SoundType.button_click, group: SoundGroup.soundUI);
        var pool = Pool(manager);
        Assert.Equal(2, pool.Length);
        Assert.True(pool[1].isPlaying);
        Assert.Same(_ui, pool[1].outputAudioMixerGroup);
        Assert.Same(_sounds, first.outputAudioMixerGroup);

        // Past 0.1 s of unscaled time the same type plays again, even while paused.
        Time.timeScale = 0f;
        // With timeScale at 0 only unscaled time moves on, and these seven frames must add more
        // than 0.1 s of it for the repeat to play.
        Host.Frames(7);
        SoundManager.PlaySound(SoundType.sword_hit);
        // The first sword source and the click source are still playing, so the repeat needs a
        // third source.
        Assert.Equal(3, Pool(manager).Length);
        Assert.All(Pool(manager), s => Assert.True(s.isPlaying));
    }

    [Fact]
    public void LoopSoundFadesInWhilePausedAndStopLoopSoundFadesItOutAndStopsIt()
    {
        var rain = Clip("rain");
        var manager = Sounds(new SoundEl { SoundType = SoundType.timestop_process, Clip = rain });
        Time.timeScale = 0f;
        Host.Frame();

        SoundManager.PlayLoopSound(SoundType.timestop_process, 0.8f, 0.5f);
        var source = Pool(manager)[0];
        Assert.Same(rain, source.clip);
        Assert.True(source.loop);
        Assert.Same(_music, source.outputAudioMixerGroup);
        // The fade-in starts near zero. Over 0.5 s toward 0.8, a linear fade gives 0.4 after 0.25
        // s, which is inside the checked range of 0.2 to 0.6.
        Assert.True(source.volume < 0.1f);

        Host.Run(0.25f);
        Assert.InRange(source.volume, 0.2f, 0.6f);
        Host.Run(0.3f);
        Assert.Equal(0.8f, source.volume);
        // Time.time is still 0, so the fade ran on unscaled time.
        Assert.Equal(0f, Time.time);

        // A looping source is busy: a one-shot gets a new source.
        SoundManager.PlaySound(SoundType.timestop_process);
        Assert.Equal(2, Pool(manager).Length);

        SoundManager.StopLoopSound(SoundType.timestop_process, 0.5f);
        Host.Run(0.25f);
        Assert.True(source.isPlaying);
        Assert.InRange(source.volume, 0.2f, 0.6f);
        Host.Run(0.3f);
        Assert.False(source.isPlaying);
        Assert.Equal(0f, source.volume);
    }

    [Fact]
    public void LevelMusicConstantPlaysItsClipAtTheListedVolumeAndCrossFadesToAnUnlistedOneAt03()
    {
        var forest = Clip("forest", 30f);
        var cave = Clip("cave", 30f);
        var music = Music();
        var sources = music.GetComponents<AudioSource>();
        Assert.Equal(2, sources.Length);
        Assert.All(sources, s => Assert.Same(_music, s.outputAudioMixerGroup));

        var volumes = Inactive("MusicVolume");
        volumes.AddComponent<MusicVolume>().elements = new[] { new VolumeElement { Clip = forest, Volume = 0.6f } };
        volumes.SetActive(true);

        // Counts ClearMusic events. Each new LevelMusicConstant is expected to raise one on its
        // first frame.
        int clears = 0;
        UnityEngine.Events.UnityAction onClear = () => clears++;
        EventManager.StartListening("ClearMusic", onClear);
        try
        {
            new GameObject("LevelA").AddComponent<LevelMusicConstant>().scene_music = forest;
            Host.Frame();
            Assert.Equal(1, clears);
            var a = Playing(music, forest);
            Assert.True(a.isPlaying && a.loop);
            Host.Run(0.6f);
            // The target of 0.6 comes from the MusicVolume entry for this clip.
            Assert.Equal(0.6f, a.volume, 4);

            new GameObject("LevelB").AddComponent<LevelMusicConstant>().scene_music = cave;
            Host.Frame();
            Assert.Equal(2, clears);
            var b = Playing(music, cave);
            Host.Run(0.25f);
            Assert.True(a.isPlaying && b.isPlaying);
            // Cave has no MusicVolume entry, so its target is 0.3. Partway through, a is falling
            // from 0.6 and b is rising toward 0.3.
            Assert.InRange(a.volume, 0.1f, 0.5f);
            Assert.InRange(b.volume, 0.05f, 0.25f);
            Host.Run(0.35f);
            Assert.Equal(0.3f, b.volume, 4);
            Assert.False(a.isPlaying);
            Assert.Equal(0f, a.volume);
        }
        finally
        {
            // Removing the listener keeps this counter from catching events raised in later tests.
            EventManager.StopListening("ClearMusic", onClear);
        }
    }

    [Fact]
    public void TheSameClipOnlyChangesVolumeAndANullClipFadesOutAndStops()
    {
        var theme = Clip("theme", 30f);
        var music = Music();
        // A fade time of 0 sets the volume at once.
        music.start_music(theme, 0.5f, 0f);
        var source = Playing(music, theme);
        Assert.Equal(0.5f, source.volume);
        Host.Run(1f);
        // The playback position is saved so the test can show that the next call does not restart
        // the clip.
        float before = source.time;

        music.start_music(theme, 0.2f, 0.4f);
        Host.Run(0.5f);
        Assert.Same(source, Playing(music, theme));
        Assert.Equal(0.2f, source.volume, 4);
        Assert.True(source.isPlaying);
        Assert.True(source.time > before, "the same clip must not restart");

        music.start_music(null, 0f, 0.4f);
        Host.Run(0.2f);
        Assert.True(source.isPlaying);
        // Halfway through a 0.4 s fade from 0.2, the volume is about 0.1.
        Assert.InRange(source.volume, 0.05f, 0.15f);
        Host.Run(0.3f);
        Assert.False(source.isPlaying);
        Assert.All(music.GetComponents<AudioSource>(), s => Assert.False(s.isPlaying));
    }

    [Fact]
    public void LevelMusicConstantDoesNothingWhileShowOtherSceneIsBlocked()
    {
        var music = Music();
        // With this block in place, the test expects that no clip plays and that no MusicVolume
        // component is in the scene.
        CommonBlocker.Block(CommonBlocks.ShowOtherScene);
        new GameObject("Level").AddComponent<LevelMusicConstant>().scene_music = Clip("forest", 30f);
        Host.Frames(3);

        Assert.All(music.GetComponents<AudioSource>(), s => Assert.False(s.isPlaying));
        Assert.Null(Object.FindObjectOfType<MusicVolume>());
    }
}
