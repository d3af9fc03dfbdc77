/*
 * Picks the level's background music from a set of registered music types. Sources call Register
 * and Unregister, and each change schedules a debounced UpdateMusic, which plays the clip for the
 * highest registered type through LevelMusicManager. A persistent singleton holds the registry.
 * The "ClearMusic" event cancels any pending update and resets the registry to Common alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Level;
using UnityEngine;

[Serializable]
public class MusicVariation
{
    public AudioClip scene_music;
    public LevelMusicType musicType;
}

public class LevelMusicController : MonoBehaviour
{
    public static LevelMusicController Instance;
    public MusicVariation[] musicConf;
    public LordAmbermaze.Music.LevelMusicData[] locationConf; // для множественных ассетов
    public AudioClip caveMusic;
    private float change_time = 0.2f;
    /// <summary>
    /// Starts with Common so Max always has an element; duplicates are allowed and Remove drops one
    /// occurrence, so each Register needs a matching Unregister.
    /// </summary>
    private List<LevelMusicType> registeredList = new List<LevelMusicType>() { LevelMusicType.Common };

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Detaching from the parent is needed because DontDestroyOnLoad only works on root
            // objects.
            Instance.transform.parent = null;
            DontDestroyOnLoad(Instance.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        EventManager.StartListening("ClearMusic", ClearMusic);
    }

    void OnDisable()
    {
        EventManager.StopListening("ClearMusic", ClearMusic);
    }

    private void ClearMusic()
    {
        DebounceManager.Clear("PlayMusic");
        registeredList = new List<LevelMusicType>() { LevelMusicType.Common };
    }

    public void Register(LevelMusicType musicType)
    {
        registeredList.Add(musicType);
        DebounceManager.Debounce("PlayMusic", UpdateMusic, .1f);
    }

    public void Unregister(LevelMusicType musicType)
    {
        registeredList.Remove(musicType);
        DebounceManager.Debounce("PlayMusic", UpdateMusic, .1f);
    }

    private AudioClip GetMusicVariation(LevelMusicType type)
    {
        if (type == LevelMusicType.Common)
        {
            // Common resolves per location: rooms above 99 use caveMusic, others the locationConf
            // entry matching the current biome and level.
            if (LevelManager.Instance.CurRoom > 99)
            {
                return caveMusic;
            }
            else
            {
                var levelMusic = locationConf.FirstOrDefault(levelConf => levelConf.BiomId == LevelManager.Instance.CurBiom && levelConf.LevelId == LevelManager.Instance.CurLevel);
                return levelMusic.SceneMusic;
            }
        }

        MusicVariation variation = musicConf.FirstOrDefault(musicEl => musicEl.musicType == type);
        return variation.scene_music;
    }

    private LevelMusicType GetMaxPriority()
    {
        // Priority is the enum's ordering: the largest registered LevelMusicType value wins.
        return registeredList.Max();
    }

    private void UpdateMusic()
    {
        LevelMusicType type = GetMaxPriority();
        AudioClip newClip = GetMusicVariation(type);
        float temp_volume = Singleton<MusicVolume>.Instance.GetGlobalVolume(newClip);
        LevelMusicManager.Instance?.start_music(newClip, temp_volume, .5f, true);
    }
}
